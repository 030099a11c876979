/*
 * Wraps reads, writes and deletions in the local machine registry and turns exceptions into false
 * results or silent no-ops. SetWIN911Value and DeleteValueName work on the product key named by
 * BASE_KEY and FULL_KEY. The two Try methods take a caller-supplied key: a path under
 * HKEY_LOCAL_MACHINE for opening, and a full name including the hive for reading.
 */
using Microsoft.Win32;
using System;
using System.Data.SqlClient;
using System.Windows;
using static MiviLor.Helpers.StringConstants;

namespace MiviLor.Helpers
{
    public class RegistryHelper
    {
        public bool TryOpenRegistrySubKey(string keyValue, string errorMessage, out RegistryKey keyResult)
        {
            keyResult = null;
            try
            {
                // The key passed out through keyResult stays open; the caller disposes it.
                keyResult = Registry.LocalMachine.OpenSubKey(keyValue);

                // A missing subkey yields null and therefore false without a log entry; only
                // exceptions are logged with errorMessage.
                return keyResult != null;
            }
            catch (Exception ex)
            {
                Logger.WriteLogEntry($@"{errorMessage} Exception:{ex}");
                return false;
            }
        }

        public bool TryReadRegistryForKey(string keyName, string valueName, out int result, int defaultValue = 0)
        {
            result = defaultValue;
            try
            {
                // Returns defaultValue when the value is missing but the key exists. A missing key
                // returns null, and result then stays defaultValue.
                var val = Registry.GetValue(keyName, valueName, defaultValue);
                if (val != null)
                {
                    // The cast succeeds only for a DWORD value. Any other type throws, the catch
                    // returns false, and result keeps defaultValue because the assignment never
                    // ran.
                    result = (int)val;
                    return true;
                }
                result = defaultValue;
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteLogEntry($@"Exception occured while reading registry value for key {keyName} Exception:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Changes the named value from the string TRUE to FALSE and reports whether that happened.
        /// A missing value reads as FALSE and returns false, and so does any exception, including a
        /// failure to open the key for writing.
        /// </summary>
        public bool SetWIN911Value(string valueName, string value)
        {
            var result = false;
            try
            {
                if (Registry.LocalMachine.OpenSubKey(BASE_KEY, true) != null)
                {
                    var currentValue = Registry.GetValue(FULL_KEY, valueName, "FALSE")?.ToString();
                    if (currentValue != null)
                    {
                        value = currentValue;
                        if (value == "TRUE")
                        {
                            Registry.SetValue(FULL_KEY, valueName, "FALSE");
                            result = true;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        public void DeleteValueName(string target)
        {
            try
            {
                if (!string.IsNullOrEmpty(target))
                {
                    // The key is opened writable because DeleteValue needs write access. Passing
                    // false makes a missing value a no-op instead of an exception.
                    using var productKey = Registry.LocalMachine.OpenSubKey(BASE_KEY, true);

                    if (productKey != null)
                    {
                        var currentValue = Registry.GetValue(FULL_KEY, target, "")?.ToString();
                        if (currentValue != null)
                        {
                            productKey.DeleteValue(target, false);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
