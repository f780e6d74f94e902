// The shipped Data.cvx loads through ExcelReader, a new game starts on it, and texts and
// numbers follow the language and the scientific-notation option.
using System.Globalization;
using GameKit.Base;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameTests
{
    /// <summary>
    /// Runs on the global tables and the PlayerData singleton directly, without booting a scene.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void DataLoadsAndTextsFollowLanguageAndNotation()
        {
            // Resetting the engine first keeps objects left by an earlier test out of this one.
            EngineLoop.Reset();
            // ExcelReader's cache is static and a second Load of the same tables throws.
            if (ExcelReader.GetTable("LanguageProto") == null)
            {
                ExcelReader.Load("Data");
            }
            var data = Singleton<PlayerData>.Instance;
            // Init starts a new game from the tables: treasure 6000, equipment 1001 to 1005 and a
            // tap worth 1.
            data.Init();
            Assert.Equal(6000, data.treasure.key);
            Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005 }, data.equipments.Keys);
            Assert.NotEmpty(data.skills);
            Assert.Equal(1.0, data.brainsPerClick);

            var language = PlayerData.language;
            var culture = CultureInfo.CurrentCulture;
            // Language, culture and the engine are process-wide, so finally restores them for the
            // tests that follow.
            try
            {
                PlayerData.language = SystemLanguage.ChineseSimplified;
                Assert.Equal("英雄", StringFormatEx.ToString(420004, PlayerData.language));
                Assert.Equal("侍从", StringFormatEx.ToString(411001, SystemLanguage.Chinese));
                Assert.Equal("Heroes", StringFormatEx.ToString(420004, SystemLanguage.English));
                Assert.Equal("Squire", StringFormatEx.ToString(411001, SystemLanguage.French));
                // An id with no text gives an empty string.
                Assert.Equal(string.Empty, StringFormatEx.ToString(1, SystemLanguage.English));

                // The invariant culture fixes the separators to ',' and '.'.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                Assert.True(data.useScientific);
                Assert.Equal("1.235x10^6", StringFormatEx.ToString(1234567.0, 2));
                // 999,999.5 stays in plain form while 1,234,567 becomes 1.235x10^6, with four
                // significant digits.
                Assert.Equal("999,999.50", StringFormatEx.ToString(999999.5, 2));
                data.useScientific = false;
                Assert.Equal("1,234,567.00", StringFormatEx.ToString(1234567.0, 2));
            }
            finally
            {
                PlayerData.language = language;
                CultureInfo.CurrentCulture = culture;
                EngineLoop.Reset();
            }
        }
    }
}
