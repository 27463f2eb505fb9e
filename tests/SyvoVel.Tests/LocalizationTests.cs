using SyvoVel.Localization;
using Xunit;

// TranslationSource and Strings.Culture are process-wide, so tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoVel.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void SwitchesLanguageAndFallsBackToEnglish()
        {
            try
            {
                TranslationSource.Instance.SetLanguage("ru");
                Assert.Equal("Весы не подключены", Strings.Error_ScalesDisabled);
                Assert.Equal("Весы не подключены", TranslationSource.Instance["Error_ScalesDisabled"]);

                // Kazakh has no resources of its own and falls back to the neutral English ones.
                TranslationSource.Instance.SetLanguage("kz");
                Assert.Equal("kz", TranslationSource.Instance.CurrentLanguage);
                Assert.Equal("Scales are not connected", Strings.Error_ScalesDisabled);

                TranslationSource.Instance.SetLanguage("xx");
                Assert.Equal("en", TranslationSource.Instance.CurrentLanguage);
                Assert.Equal("[Nope]", TranslationSource.Instance["Nope"]);
            }
            finally
            {
                TranslationSource.Instance.SetLanguage("en");
            }
        }
    }
}
