// Plays the game's part on the stand-in in stubs/: the mod that SubModule.xml names, in a campaign, in one town.
#:project ../src
#:property PublishAot=false
using System.Reflection;
using System.Xml.Linq;
using SandBox;
using SandBox.Source.Towns;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

// SubModule.xml is read from the working directory, and each element asked for by Value must occur
// exactly once there.
var module = XDocument.Load("SubModule.xml");
string Value(string name) => module.Descendants(name).Single().Attribute("value")!.Value;
// The range [..^4] drops the last four characters of DLLName, such as a trailing ".dll", to get
// the assembly name; the named class is then created and handed to Game.Start as the mod.
var starter = Game.Start(new Campaign(), Assembly.Load(Value("DLLName")[..^4]).CreateInstance(Value("SubModuleClassType")) as MBSubModuleBase);

WorkshopType.All = [.. args.Select(name => new WorkshopType { Name = new(name) })];
var town = new Town();
Settlement.CurrentSettlement = new() { Component = town };
// There are always two workshops, and one whose index has no argument gets a null type: with only
// "Brewery", workshop_1 has none.
town.Workshops = [.. new[] { 0, 1 }.Select(index => new Workshop { Tag = "workshop_" + index, Settlement = Settlement.CurrentSettlement, WorkshopType = WorkshopType.All.ElementAtOrDefault(index) })];
foreach (var workshop in town.Workshops)
{
    ConversationMission.OneToOneConversationAgent = new() { Component = new CampaignAgentComponent { AgentNavigator = new() { SpecialTargetTag = workshop.Tag } } };
    // The loop follows output tokens, printing each reached line, until no line answers a token.
    for (var line = starter.NextLine("player_ask_questions2"); line != null; line = starter.NextLine(line.OutputToken))
        Console.WriteLine(line.Text);
}
