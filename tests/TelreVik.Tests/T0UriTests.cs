using System;
using WELVAVEX.Resources;
using Xunit;

namespace TelreVik.Tests
{
    public class T0UriTests
    {
        static T0UriTests()
        {
            // WPF registers the pack scheme when PresentationCore loads; under Mono there is no
            // WPF, so the test registers it the same way before T0Uri builds its pack URIs.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        [Fact]
        public void GetUri_PicksLayoutByName_AndFallsBackOnDefault()
        {
            Assert.Equal("pack://application:,,,/WELVAVEX.Resources;component/Resources/SkinsNew/T0_PK_UP_K_F_Down_Show.xaml",
                T0Uri.GetUri("T0_PK_UP_K_F_Down_Show").OriginalString);
            Assert.Same(T0Uri.T0_PK_UP_K_Show, T0Uri.GetUri("T0_Input_Main_One_Show"));
        }
    }
}
