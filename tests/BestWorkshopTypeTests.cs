/*
 * Tests the mod against the stubs by starting a campaign and a plain game type. They also run the
 * example program with chosen workshop types and read its printed dialogue.
 */
using BestWorkshopType;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using Xunit;

// The game's state is static: the tests stay in one class.
public class BestWorkshopTypeTests
{
    [Fact]
    public void ACampaignGetsTheDialogueLinesAnotherGameNothing()
    {
        var starter = Game.Start(new Campaign(), new BestWorkshopTypeSubModule());
        Assert.Equal(3, starter.Lines.Count);
        // A plain GameType gets a fresh starter, and the mod adds no behavior to it.
        Assert.Empty(Game.Start(new GameType(), new BestWorkshopTypeSubModule()).Behaviors);
    }

    static string[] Example(params string[] workshopTypes)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // This runs the example's top-level code in this process, with its output caught by the
        // writer set just above.
        typeof(Program).Assembly.EntryPoint.Invoke(null, [workshopTypes]);
        return output.ToString().Split('\n');
    }

    [Fact]
    public void EachWorkerNamesTheTypeDecidedForItsOwnWorkshopOrNull()
    {
        // Each conversation prints three lines, so index 4 is the second line for workshop_1. Its
        // type is Wine Press, because workshop_0 already holds Brewery.
        var lines = Example("Brewery", "Wine Press", "Smithy");
        Assert.Contains("as a Brewery.", lines[1]);
        Assert.Equal("I want to talk about other things.", lines[2]);
        Assert.Contains("as a Wine Press.", lines[4]);
        // With one type, workshop_0 holds Brewery, so no type is left for workshop_1 and the
        // decision gives null.
        Assert.Contains("as a NULL.", Example("Brewery")[4]);
    }
}
