/*
 * Checks two things about backend message types: that ConvertExtensions.Convert carries them over
 * to their mobile counterparts, and that result and parameter types come back intact after a
 * protobuf-net serialize and deserialize. It also checks one EmailAddress rule. RoundTrip writes a
 * value to an in-memory stream, rewinds it and reads back a new instance, so each assertion
 * compares deserialized values with the ones the test built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using ConvertExtensions = TELTATRA.MobileCommon.ConvertExtensions;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests;
using Xunit;
using Mobile = TELTATRA.MobileCommon.Business;

namespace Backend.Tests
{
    public class ContractTests
    {
        [Fact]
        public void ConvertCarriesAnAlarmEventWithItsLabelsToTheMobileType()
        {
            var labelId = Guid.NewGuid();
            var alarm = new AlarmEvent
            {
                AlarmLifetimeId = "boiler1-hitemp-1",
                State = StateFlags.Active | StateFlags.Acked,
                Condition = new ConditionInfo { Name = "HiHi", Severity = 800 },
                Labels = { new LabelInfo { Id = labelId, Name = "Boilers" } }
            };

            var converted = ConvertExtensions.Convert<Mobile.Alarms.AlarmEvent>(alarm);

            Assert.Equal("boiler1-hitemp-1", converted.AlarmLifetimeId);
            // The state is a flag combination, and the mobile enum must carry the same two bits,
            // Active and Acked, not only one of them.
            Assert.Equal(TELTATRA.MobileCommon.Enumerations.StateFlags.Active | TELTATRA.MobileCommon.Enumerations.StateFlags.Acked, converted.State);
            Assert.Equal(800, converted.Condition.Severity);
            // Assert.Single fails unless exactly one label is carried over, and it returns that
            // label so its Id can be compared.
            Assert.Equal(labelId, Assert.Single(converted.Labels).Id);
        }

        [Fact]
        public void ConvertCarriesReportItemsToTheMobileTypes()
        {
            var alarmItem = new AlarmItem { ConditionInfo = new ConditionInfo { Name = "HiHi" }, Vtq = new VTQ { Value = "412" } };
            var dataItem = new DataItem { EngineeringUnits = "%", Index = 1 };

            var convertedAlarm = ConvertExtensions.Convert<Mobile.AlarmItem>(alarmItem);
            var convertedData = ConvertExtensions.Convert<Mobile.DataItem>(dataItem);

            Assert.Equal("HiHi", convertedAlarm.ConditionInfo.Name);
            Assert.Equal("412", convertedAlarm.Vtq.Value);
            // Type is not set above, so this only checks that the converted item keeps whatever
            // value the source item holds.
            Assert.Equal(alarmItem.Type, convertedAlarm.Type);
            Assert.Equal("%", convertedData.EngineeringUnits);
            Assert.Equal(1, convertedData.Index);
        }

        [Fact]
        public void ResultsAndParametersSurviveTheGrpcSerialization()
        {
            // The result is a failure that also carries a payload, so Succeeded false, Error and
            // Result must all travel, not only the success case.
            var failed = RoundTrip(new GenericResult<List<string>>(false, "runtime is busy") { Result = new List<string> { "a" } });
            var response = RoundTrip(new Response<int>(7));
            // The Guid is converted implicitly to RequestParameter<Guid>, so the type argument is
            // written out.
            var parameter = RoundTrip<RequestParameter<Guid>>(TestSupport.RuntimeId);

            Assert.False(failed.Succeeded);
            Assert.Equal("runtime is busy", failed.Error);
            Assert.Equal("a", Assert.Single(failed.Result));
            Assert.True(response.Succeeded);
            Assert.Equal(7, response.Result);
            Assert.Equal(TestSupport.RuntimeId, parameter.Parameter);
        }

        [Fact]
        public void EmailAddressIsValidOnlyForAWholeAddress()
        {
            Assert.True(new EmailAddress("night.shift@plant-a.example.com").IsValid);
            // A valid address inside other words must not count, so validity needs the whole
            // string to be one address.
            Assert.False(new EmailAddress("call night.shift@plant-a.example.com now").IsValid);
        }

        private static T RoundTrip<T>(T value)
        {
            using var stream = new MemoryStream();
            Serializer.Serialize(stream, value);
            // Serialize leaves the position at the end, and reading from there would find no data.
            stream.Position = 0;
            return Serializer.Deserialize<T>(stream);
        }
    }
}
