/*
 * Grants and lists Local Security Authority account rights, such as the right to log on as a
 * service, by calling into advapi32. Both workers follow the same sequence: size the account's SID
 * with one LookupAccountName call, allocate the SID and look it up again, open the local policy
 * with every access flag, call the LSA function, then close the policy and free the SID. Failures
 * are converted to Win32 codes with LsaNtStatusToWinError and written to the log instead of being
 * thrown; SetRight also reports them as false. SetRights applies one right after another, and
 * LocalSecurityAuthorityRights supplies the right names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace MiviLor.ServiceHelper
{
    /// <summary>
    /// Access-mask bits for LsaOpenPolicy; the Flags attribute lets them be OR-ed into the Access
    /// constant.
    /// </summary>
    [System.Flags]
    enum LSA_AccessPolicy : long
    {
      POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
      POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
      POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
      POLICY_TRUST_ADMIN = 0x00000008L,
      POLICY_CREATE_ACCOUNT = 0x00000010L,
      POLICY_CREATE_SECRET = 0x00000020L,
      POLICY_CREATE_PRIVILEGE = 0x00000040L,
      POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
      POLICY_SET_AUDIT_REQUIREMENTS = 0x000000100L,
      POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
      POLICY_SERVER_ADMIN = 0x00000400L,
      POLICY_LOOKUP_NAMES = 0x00000800L,
      POLICY_NOTIFICATION = 0x00001000L
    }

    /// <summary>
    /// Managed layout of the native object attributes passed to LsaOpenPolicy; CreateLSAObject
    /// fills it with zeros.
    /// </summary>
    struct LSA_OBJECT_ATTRIBUTES
    {
      public int Length;
      public IntPtr RootDirectory;
      public LSA_UNICODE_STRING ObjectName;
      public uint Attributes;
      public IntPtr SecurityDescriptor;
      public IntPtr SecurityQualityOfService;
    }

    /// <summary>
    /// Counted UTF-16 string used by LSA: Length and MaximumLength are byte counts, and Buffer need
    /// not end in a null.
    /// </summary>
    struct LSA_UNICODE_STRING
    {
      public UInt16 Length;
      public UInt16 MaximumLength;
      public IntPtr Buffer;
    }

    public class ServiceLogon
    {
      /// <summary>
      /// Returns a raw NTSTATUS as UInt32; callers convert it with LsaNtStatusToWinError before
      /// testing for success.
      /// </summary>
      [DllImport("advapi32.dll", PreserveSig = true)]
      private static extern UInt32 LsaOpenPolicy(ref LSA_UNICODE_STRING SystemName,
        ref LSA_OBJECT_ATTRIBUTES ObjectAttributes, int DesiredAccess, out IntPtr PolicyHandle);

      /// <summary>
      /// UserRights is marshalled as an array of counted strings, and CountOfRights must match its
      /// length, which is 1 in SetRight.
      /// </summary>
      [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
      private static extern int LsaAddAccountRights(
        IntPtr PolicyHandle, //LSA Policy Handle obtained from the OpenPolicy method.
        IntPtr AccountSid, //The SID of the Account to enable the right for.
        LSA_UNICODE_STRING[] UserRights, //An array of rights to add.
        int CountOfRights);//The number of items in the UserRights array.

      /// <summary>
      /// Every flag of the enum OR-ed together, which comes to 0x1FFF; if the process cannot open
      /// the policy with this mask, the open fails and the failure is logged.
      /// </summary>
      private const int Access = (int)(LSA_AccessPolicy.POLICY_VIEW_LOCAL_INFORMATION
        | LSA_AccessPolicy.POLICY_VIEW_AUDIT_INFORMATION
        | LSA_AccessPolicy.POLICY_GET_PRIVATE_INFORMATION
        | LSA_AccessPolicy.POLICY_TRUST_ADMIN
        | LSA_AccessPolicy.POLICY_CREATE_ACCOUNT
        | LSA_AccessPolicy.POLICY_CREATE_SECRET
        | LSA_AccessPolicy.POLICY_CREATE_PRIVILEGE
        | LSA_AccessPolicy.POLICY_SET_DEFAULT_QUOTA_LIMITS
        | LSA_AccessPolicy.POLICY_SET_AUDIT_REQUIREMENTS
        | LSA_AccessPolicy.POLICY_AUDIT_LOG_ADMIN
        | LSA_AccessPolicy.POLICY_SERVER_ADMIN
        | LSA_AccessPolicy.POLICY_LOOKUP_NAMES
        | LSA_AccessPolicy.POLICY_NOTIFICATION);

      [DllImport("advapi32")]
      public static extern void FreeSid(IntPtr pSid);

      [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
      private static extern bool LookupAccountName(
        string lpSystemName, string lpAccountName,
        IntPtr psid,
        ref int cbsid,
        StringBuilder domainName, ref int cbdomainLength, ref int use);

      [DllImport("advapi32.dll")]
      private static extern bool IsValidSid(IntPtr pSid);

      [DllImport("advapi32.dll")]
      private static extern int LsaClose(IntPtr ObjectHandle);

      [DllImport("kernel32.dll")]
      private static extern int GetLastError();

      [DllImport("advapi32.dll")]
      private static extern int LsaNtStatusToWinError(int status);

      /// <summary>
      /// On success, UserRightsPtr points at CountOfRights consecutive LSA_UNICODE_STRING entries
      /// allocated by LSA.
      /// </summary>
      [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
      private static extern int LsaEnumerateAccountRights(IntPtr PolicyHandle, // An open policy handle
                                                         IntPtr AccountSid,    // The SID of the account
                                                         out IntPtr UserRightsPtr,   // Receives an array of account rights
                                                         out int CountOfRights // Receives the count of rights
                                                         );

      public IList<string> GetRights(string accountName)
      {
        IList<string> rightsList = new List<string>();
        string errorDetail = string.Empty;
        // ret carries the latest Win32 error through every step; any positive value at the end
        // counts as a failure and is logged.
        long ret = 0;
        IntPtr sid = IntPtr.Zero;
        int sidSize = 0;
        StringBuilder domainName = new StringBuilder();
        int nameSize = 0;
        int accountType = 0;

        // initial call to fill in cbSid, cchReferencedDomainName for size of actual buffer
        LookupAccountName(String.Empty, accountName, sid, ref sidSize, domainName, ref nameSize, ref accountType);

        // nameSize, filled in by the sizing call, is the number of characters the domain buffer
        // needs.
        domainName = new StringBuilder(nameSize);
        // Memory comes from AllocHGlobal and is released with FreeHGlobal below, on both paths.
        sid = Marshal.AllocHGlobal(sidSize);

        if (!LookupAccountName(String.Empty, accountName, sid, ref sidSize, domainName, ref nameSize, ref accountType))
        {
          ret = Marshal.GetLastWin32Error();
          errorDetail = "LookupAccountName failed: " + ret.ToString();
        }
        else
        {
          
          LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
          IntPtr policyHandle = IntPtr.Zero;
          IntPtr UserRightsPtr = IntPtr.Zero;
          int CountOfRights = 0;

          LSA_OBJECT_ATTRIBUTES objectAttributes = CreateLSAObject();
          // The UInt32 status is reinterpreted as int with unchecked, so error codes with the high
          // bit set convert instead of overflowing.
          ret = LsaNtStatusToWinError(unchecked((int)LsaOpenPolicy(ref systemName, ref objectAttributes, Access, out policyHandle)));
          if (ret != 0)
          {
            errorDetail = string.Format("OpenPolicy failed: {0}.", ret);
          }
          else
          {
            // If enumeration fails, CountOfRights stays 0, so the loop below adds nothing.
            ret = LsaNtStatusToWinError(LsaEnumerateAccountRights(policyHandle, sid,  out UserRightsPtr,   out CountOfRights));
            
            if (ret != 0)
            {
              errorDetail = string.Format("LsaAddAccountRights failed: {0}", ret);
            }

            // The returned array is walked by hand: each step reads one struct and advances by its
            // marshalled size, which is 16 bytes in a 64-bit process.
            long LsaUnicodeStrPtr = UserRightsPtr.ToInt64();
            for (int i = 0; i < CountOfRights; i++)
            {
              LSA_UNICODE_STRING MyLsaUnicodeStr = (LSA_UNICODE_STRING)Marshal.PtrToStructure(new IntPtr(LsaUnicodeStrPtr), 
                                                                                               typeof(LSA_UNICODE_STRING));
              // Length is in bytes, so the string holds Length / 2 characters and needs no null.
              string getRight = Marshal.PtrToStringUni(MyLsaUnicodeStr.Buffer, MyLsaUnicodeStr.Length / UnicodeEncoding.CharSize);
              rightsList.Add(getRight);
              LsaUnicodeStrPtr += Marshal.SizeOf(MyLsaUnicodeStr);
            }
            
            LsaClose(policyHandle);
          }
        }

        Marshal.FreeHGlobal(sid);

        // The list is returned even after a failure, possibly empty, and the error shows only in
        // the log.
        if (ret > 0)
        {
          Logger.WriteLogEntry(string.Format("Enabling 'Log on as Service' failed, error code {0}, detail: {1}", ret, errorDetail));
        }
        return rightsList;
      }

      public bool SetRight(string accountName, string privilegeName)
    {
      try
      {
        // ret is 0 on success; the final ret > 0 test picks both the log line and the return
        // value.
        long ret = 0;
        string errorDetail = string.Empty;

        IntPtr sid = IntPtr.Zero;
        int sidSize = 0;
        StringBuilder domainName = new StringBuilder();
        int nameSize = 0;
        int accountType = 0;

        // initial call to fill in cbSid, cchReferencedDomainName for size of actual buffer
        LookupAccountName(String.Empty, accountName, sid, ref sidSize, domainName, ref nameSize, ref accountType);

        domainName = new StringBuilder(nameSize);
        sid = Marshal.AllocHGlobal(sidSize);

        // An account that cannot be resolved makes this lookup fail; its Win32 error becomes ret
        // and the method returns false.
        if (!LookupAccountName(String.Empty, accountName, sid, ref sidSize, domainName, ref nameSize, ref accountType))
        {
          ret = Marshal.GetLastWin32Error();
          errorDetail = string.Format("LookupAccountName failed: {0}", ret);
        }
        else
        {
          LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
          IntPtr policyHandle = IntPtr.Zero;

          LSA_OBJECT_ATTRIBUTES objectAttributes = CreateLSAObject();
          uint openPolicyStatus = LsaOpenPolicy(ref systemName, ref objectAttributes, Access, out policyHandle);
          // A failing NTSTATUS has its high bit set, so as a uint it exceeds int.MaxValue, and
          // Convert.ToInt32 would throw on it; such values skip conversion and become
          // int.MaxValue, which still counts as a failure below.
          if (openPolicyStatus >= 0 && openPolicyStatus <= int.MaxValue)
          {
            ret = LsaNtStatusToWinError(Convert.ToInt32(openPolicyStatus));
          }
          else ret = int.MaxValue;

          if (ret != 0)
          {
            errorDetail = string.Format("OpenPolicy failed: {0} ", ret);
          }
          else
          {
            LSA_UNICODE_STRING[] privileges = new LSA_UNICODE_STRING[1];
            privileges[0] = new LSA_UNICODE_STRING();
            // The right name is copied into unmanaged UTF-16 memory, which is freed right after
            // the call. For "SeServiceLogonRight" (19 characters), Length is 38 bytes and
            // MaximumLength is 40, which counts the terminator.
            privileges[0].Buffer = Marshal.StringToHGlobalUni(privilegeName);
            privileges[0].Length = (UInt16)(privilegeName.Length * UnicodeEncoding.CharSize);
            privileges[0].MaximumLength = (UInt16)((privilegeName.Length + 1) * UnicodeEncoding.CharSize);

            // Only one right is granted per call, so the count argument is 1.
            ret = LsaNtStatusToWinError(LsaAddAccountRights(policyHandle, sid, privileges, 1));
            Marshal.FreeHGlobal(privileges[0].Buffer);
            if (ret != 0)
            {
              errorDetail = string.Format("LsaAddAccountRights failed: {0}", ret);
            }

            LsaClose(policyHandle);
          }
        }

        Marshal.FreeHGlobal(sid);

        // ret is never negative at this point, so this test separates success (0) from every
        // failure code.
        if (ret > 0)
        {
          Logger.WriteLogEntry("Enabling 'Log on as Service' failed to add right " + privilegeName + " to " + accountName + ". Error detail:" + errorDetail);
          return false;
        }
        else
        {
          Logger.WriteLogEntry("'Log on as Service' appears to have been enabled for '" + accountName + "' account.");
          return true;
        }
      }
      catch(System.Exception ex)
      {
        // Any exception, for example from marshalling, is logged with its message and reported as
        // false.
        Logger.WriteLogEntry("ServiceLogon.SetRight FAILED with an EXCEPTION: " + ex.Message);
        return false;
      }
    }

      public void SetRights(string accountName, IList<string> rights)
      {
          // Each right is granted in turn through SetRight, and its result is ignored, so one
          // failure neither stops the others nor reaches the caller.
          rights.ToList().ForEach((right) =>
          {
            SetRight(accountName, right);
          });
      }

      /// <summary>
      /// LsaOpenPolicy does not use the members of this structure, so a zeroed one is passed.
      /// </summary>
      private static LSA_OBJECT_ATTRIBUTES CreateLSAObject()
      {
        LSA_OBJECT_ATTRIBUTES objectAttributes = new LSA_OBJECT_ATTRIBUTES();
        objectAttributes.Length = 0;
        objectAttributes.RootDirectory = IntPtr.Zero;
        objectAttributes.Attributes = 0;
        objectAttributes.SecurityDescriptor = IntPtr.Zero;
        objectAttributes.SecurityQualityOfService = IntPtr.Zero;
        return objectAttributes;
      }
    }

    /// <summary>
    /// Names of LSA account rights in the form SetRight and SetRights pass to LsaAddAccountRights.
    /// </summary>
    public class LocalSecurityAuthorityRights
    {
      public const string LogonAsService = "SeServiceLogonRight";
      public const string LogonAsBatchJob = "SeBatchLogonRight";
      public const string InteractiveLogon = "SeInteractiveLogonRight";
      public const string NetworkLogon = "SeNetworkLogonRight";
      public const string GenerateSecurityAudits = "SeAuditPrivilege";
    }
}
