// A stand-in for Mount & Blade II: Bannerlord, not the game: what the mod calls, and the game's part (Start, NextLine).
using System;
using System.Collections.Generic;
using System.Linq;
using SandBox.Source.Towns;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.Core
{
    public class GameType { }
    public interface IGameStarter { }
    public class Game
    {
        public GameType GameType;
        public static CampaignGameStarter Start(GameType gameType, params MBSubModuleBase[] subModules)
        {
            var game = new Game { GameType = gameType };
            var campaign = Campaign.Current = gameType as Campaign;
            var starter = campaign?.Starter ?? new();
            foreach (var subModule in subModules) subModule.OnGameStart(game, starter);
            if (campaign == null) return starter;
            CampaignEvents.OnSessionLaunchedEvent = new();
            starter.Behaviors.ForEach(behavior => behavior.RegisterEvents());
            CampaignEvents.OnSessionLaunchedEvent.Listeners?.Invoke(starter);
            return starter;
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase { protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject) { } }
    /// <summary>
    /// This casts the one Component, so a component of another type throws. In the game, an agent
    /// holds a list of components, and GetComponent returns the first of type T, or null.
    /// </summary>
    public class Agent { public object Component; public T GetComponent<T>() => (T)Component; }
}

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType
    {
        public static Campaign Current;
        public CampaignGameStarter Starter = new() { Behaviors = [new WorkshopsCampaignBehavior(), new WorkshopsCharactersCampaignBehavior()] };
        public T GetCampaignBehavior<T>() => Starter.Behaviors.OfType<T>().FirstOrDefault();
    }
    /// <summary>
    /// The owner is ignored here. The game keeps it so that an owner's listeners can be removed
    /// later.
    /// </summary>
    public class MbEvent<T> { public Action<T> Listeners; public void AddNonSerializedListener(object owner, Action<T> listener) => Listeners += listener; }
    public static class CampaignEvents { public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent; }
    public class CampaignGameStarter : IGameStarter
    {
        public List<CampaignBehaviorBase> Behaviors = [];
        public List<ConversationSentence> Lines = [];
        public void AddBehavior(CampaignBehaviorBase behavior) => Behaviors.Add(behavior);
        /// <summary>
        /// The consequence, clickable and persuasion arguments are dropped. In the game, a line's
        /// consequence runs when that line is chosen.
        /// </summary>
        public void AddPlayerLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate condition, object consequence, int priority, object clickable, object persuasion) =>
            AddDialogLine(id, inputToken, outputToken, text, condition, consequence, priority, clickable);
        public void AddDialogLine(string id, string inputToken, string outputToken, string text, ConversationSentence.OnConditionDelegate condition, object consequence, int priority, object clickable) =>
            Lines.Add(new() { InputToken = inputToken, OutputToken = outputToken, Text = new(text), Condition = condition, Priority = priority });
        public ConversationSentence NextLine(string token) =>
            Lines.OrderByDescending(line => line.Priority).FirstOrDefault(line => line.InputToken == token && (line.Condition == null || line.Condition()));
    }
    public class ConversationSentence
    {
        public delegate bool OnConditionDelegate();
        public string InputToken, OutputToken; public TextObject Text; public OnConditionDelegate Condition; public int Priority;
    }
    public class CampaignBehaviorBase { public virtual void RegisterEvents() { } public virtual void SyncData(IDataStore dataStore) { } }
    public interface IDataStore { }
    public class Settlement { public static Settlement CurrentSettlement; public object Component; public bool IsTown => Component is Town; public T GetComponent<T>() => (T)Component; }
    public class Town { public Workshop[] Workshops; }
    public class Workshop { public string Tag; public Settlement Settlement; public WorkshopType WorkshopType; }
    public class WorkshopType { public static List<WorkshopType> All; public TextObject Name; }
    public class CampaignAgentComponent { public AgentNavigator AgentNavigator; }
}

namespace TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors
{
    public class WorkshopsCharactersCampaignBehavior : CampaignBehaviorBase { }
    public class WorkshopsCampaignBehavior : CampaignBehaviorBase
    {
        WorkshopType DecideBestWorkshopType(Settlement settlement, int workshopIndex) =>
            WorkshopType.All.FirstOrDefault(type => !settlement.GetComponent<Town>().Workshops.Where((workshop, index) => index != workshopIndex && workshop.WorkshopType == type).Any());
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject(string text)
    {
        public override string ToString() => MBTextManager.Variables.Aggregate(text.StartsWith("{=") ? text.Substring(text.IndexOf('}') + 1) : text, (shown, variable) => shown.Replace("{" + variable.Key + "}", variable.Value));
    }
    public static class MBTextManager
    {
        public static Dictionary<string, string> Variables = [];
        public static void SetTextVariable(string name, string value, bool sendClients) => Variables[name] = value;
    }
}

namespace SandBox { public static class ConversationMission { public static Agent OneToOneConversationAgent; } }

namespace SandBox.Source.Towns { public class AgentNavigator { public string SpecialTargetTag; } }
