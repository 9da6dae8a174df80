using Xunit;

namespace CallerZALTAREN.Tests;

public class StartTests : PhoneTest
{
    [Fact]
    public void NewPhoneAsksThenStartsServicesAndOpensSettings()
    {
        var launched = Printed("launch");
        Assert.Contains("notification: Caller App", launched);
        // The first dialog offers only Dalej, so consent cannot be refused before it is read.
        Assert.EndsWith("[Dalej]", launched.Split('\n').Single(l => l.StartsWith("dialog:")).Trim());
        Assert.Contains("[Tak] [Nie]", Printed("press Dalej"));
        Assert.Contains("system prompt:", Printed("press Tak"));

        var allowed = Printed("allow");
        Assert.Contains("service created: PhoneCallService", allowed);
        Assert.Contains("activity started: ActivityKonfiguracja", allowed);

        var main = Printed("back", "screen");
        Assert.Contains("[MainActivity] EllaTra - 1.0", main);
        Assert.Matches(@"Log: \d\d:\d\d   -   Oczekiwanie na połączenia\.\.\.", main);
        Assert.Contains("activity started: ActivityKonfiguracja", Printed("menu akcja_konfiguracja"));

        // A later launch skips the dialogs and goes straight to settings.
        var relaunched = Printed("back", "back", "launch");
        Assert.DoesNotContain("dialog:", relaunched);
        Assert.Contains("activity started: ActivityKonfiguracja", relaunched);
    }

    [Fact]
    public void RefusingConsentOrPermissionEndsTheApp()
    {
        Do("launch", "press Dalej");
        Assert.Contains("[Wyjdź]", Printed("press Nie"));
        // Back must not dismiss the refusal; only Wyjdź ends the app.
        Assert.DoesNotContain("activity finished", Printed("back"));
        Assert.Contains("activity finished: MainActivity", Printed("press Wyjdź"));

        Do("launch", "press Dalej", "press Tak");
        Assert.Contains("[OK]", Printed("deny"));
        Assert.Contains("activity finished: MainActivity", Printed("press OK"));
        Assert.Contains("home screen", Printed("screen"));
    }
}
