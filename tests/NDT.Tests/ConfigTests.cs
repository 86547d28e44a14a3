/*
 * Exercises Config through reflection and its PropertyChanged event, with a fresh Config in each
 * test. Numeric properties are checked for clamping to their MIN and MAX constants, and
 * validation-error flags for forcing a notification on an unchanged value. The remaining tests
 * cover which setters mark credentials as changed and which changes count as unsaved, which
 * happens only once a handler is attached.
 */
using System.Collections.Generic;
using Xunit;

namespace NDT.Tests
{
    public class ConfigTests
    {
        // Each numeric setter with the range Config keeps it in.
        public static IEnumerable<object[]> Ranges()
        {
            yield return new object[] { "NumDnsIterations", Config.DNS_ITERATIONS_MIN, Config.DNS_ITERATIONS_MAX };
            yield return new object[] { "NumPings", Config.PING_NUM_MIN, Config.PING_NUM_MAX };
            yield return new object[] { "PingsPerHop", Config.TRACERT_PINGS_PER_HOP_MIN, Config.TRACERT_PINGS_PER_HOP_MAX };
            yield return new object[] { "MediaDuration", Config.CFG_MEDIA_DURATION_MIN, Config.CFG_MEDIA_DURATION_MAX };
            yield return new object[] { "MediaCodec", Config.CODEC_MIN, Config.CODEC_MAX };
            yield return new object[] { "JitterWarnThreshold", Config.JITTER_WARN_MIN, Config.JITTER_WARN_MAX };
            yield return new object[] { "JitterFailThreshold", Config.JITTER_FAIL_MIN, Config.JITTER_FAIL_MAX };
            yield return new object[] { "PacketLossWarnThreshold", Config.PACKET_LOSS_WARN_MIN, Config.PACKET_LOSS_WARN_MAX };
            yield return new object[] { "PacketLossFailThreshold", Config.PACKET_LOSS_FAIL_MIN, Config.PACKET_LOSS_FAIL_MAX };
            yield return new object[] { "LatencyWarnThreshold", Config.LATENCY_WARN_MIN, Config.LATENCY_WARN_MAX };
            yield return new object[] { "LatencyFailThreshold", Config.LATENCY_FAIL_MIN, Config.LATENCY_FAIL_MAX };
            yield return new object[] { "RepeatTotalCount", Config.REPEAT_COUNT_MIN, Config.REPEAT_COUNT_MAX };
        }

        [Theory]
        [MemberData(nameof(Ranges))]
        public void NumericSetters_KeepValueInsideRange(string property, int min, int max)
        {
            Config config = new Config();
            // A misspelled name in Ranges makes GetProperty return null, so the following SetValue
            // throws and the case fails instead of passing unnoticed.
            var prop = typeof(Config).GetProperty(property);

            // With a range of 1..100, setting 101 reads back 100 and setting 0 reads back 1.
            // Setting 100 stays 100, which shows both bounds are inclusive.
            prop.SetValue(config, max + 1);
            Assert.Equal(max, prop.GetValue(config));
            prop.SetValue(config, min - 1);
            Assert.Equal(min, prop.GetValue(config));
            prop.SetValue(config, max);
            Assert.Equal(max, prop.GetValue(config));
        }

        [Theory]
        [InlineData("NumPings", "bNumPingsValidationError", 5)]
        [InlineData("RepeatTotalDuration", "bRepeatTotalDurationValidationError", 30)]
        [InlineData("CustomDnsServer", "bCustomDnsServerValidationError", "10.0.0.1")]
        public void ValidationErrorFlag_SetsSameValueAgain(string property, string flag, object value)
        {
            Config config = new Config();
            var prop = typeof(Config).GetProperty(property);
            var flagField = typeof(Config).GetField(flag);
            prop.SetValue(config, value);

            List<string> changed = new List<string>();
            config.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            prop.SetValue(config, value);
            // An unchanged value must not raise PropertyChanged for that property.
            Assert.DoesNotContain(property, changed);

            flagField.SetValue(config, true);
            prop.SetValue(config, value);
            Assert.Contains(property, changed);
            Assert.False((bool)flagField.GetValue(config));
        }

        [Fact]
        public void Credentials_ChangeOnlyWithKeyCompanyOrSite()
        {
            Config config = new Config();
            config.Phone = "555";
            config.Email = "a@b.c";
            // Phone and Email are set first to show they leave CredentialsChanged false.
            Assert.False(config.CredentialsChanged);

            foreach (var set in new System.Action[] { () => config.ActivationKey = "K", () => config.Company = "C", () => config.SiteID = "S" })
            {
                // The flag is reset before each setter, so each of ActivationKey, Company and
                // SiteID must raise it on its own.
                config.CredentialsChanged = false;
                set();
                Assert.True(config.CredentialsChanged);
            }
        }

        [Fact]
        public void HasUnsavedChanges_RaisedByChangesButNotByTncAccepted()
        {
            Config config = new Config();
            config.NumPings = 10;
            Assert.False(config.HasUnsavedChanges);   // nobody listens yet

            config.PropertyChanged += (s, e) => { };
            config.TncAccepted = true;
            // TncAccepted is excluded from unsaved-change tracking even with a listener attached.
            Assert.False(config.HasUnsavedChanges);

            // The value differs from the earlier 10, so this is a real change.
            config.NumPings = 20;
            Assert.True(config.HasUnsavedChanges);
        }
    }
}
