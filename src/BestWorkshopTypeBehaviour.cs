/*
 * Adds a dialogue branch to town workshop conversations: the player asks which workshop would earn
 * most, and the worker names a workshop type picked by the campaign's own workshop behaviour. When
 * a session launches, three lines are registered, linked through conversation states: the player's
 * question, the worker's reply, and a line back to the general questions. Just before the reply
 * shows, its condition finds the workshop the worker is tied to and gets that workshop's index in
 * the town. It then calls the private DecideBestWorkshopType through reflection and puts the
 * result's name into the WORKSHOPTYPE text variable.
 */
using System;
using System.Reflection;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.CampaignBehaviors;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using SandBox;
using SandBox.Source.Towns;

namespace BestWorkshopType
{
    class BestWorkshopTypeBehaviour : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            // The listener is non-serialized, so it is not saved with the campaign; the dialogue
            // lines are registered again on each session launch.
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, new Action<CampaignGameStarter>(this.OnSessionLaunched));
        }

        /// <summary>
        /// No state is saved; the cached behaviour fields are filled again on first use after
        /// loading.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter gameStarterObject)
        {
            // Offered from the "player_ask_questions2" state at priority 101, and moves to
            // "player_ask_best_workshop", where the worker's reply picks up.
            gameStarterObject.AddPlayerLine("workshop_rd_1", "player_ask_questions2", "player_ask_best_workshop", "{=habaner0}What kind of workshop would work best here?", null, null, 101, null, null);
            gameStarterObject.AddDialogLine("workshop_rd_2", "player_ask_best_workshop", "player_show_best_workshop", "{=habaner1}From my understanding of the region and the current political climate, I think we'd make the most money as a {WORKSHOPTYPE}. That's just a guess though, not a promise!", new ConversationSentence.OnConditionDelegate(this.conversation_shopworker_tell_player_workshoptype_on_condition), null, 100, null);
            // Returns the conversation to the "player_ask_questions" state.
            gameStarterObject.AddPlayerLine("workshop_rd_3", "player_show_best_workshop", "player_ask_questions", "{=rXbL9mhQ}I want to talk about other things.", null, null, 100, null, null);

        }

        /// <summary>
        /// Returns null outside a town, when the agent has no navigator, or when no workshop's Tag
        /// equals the navigator's SpecialTargetTag; otherwise the first match.
        /// </summary>
        private Workshop FindCurrentWorkshop(Agent agent)
        {
            if (Settlement.CurrentSettlement != null && Settlement.CurrentSettlement.IsTown)
            {
                AgentNavigator agentNavigator = agent.GetComponent<CampaignAgentComponent>()?.AgentNavigator;

                if (agentNavigator != null)
                {
                    Workshop[] workshops = Settlement.CurrentSettlement.GetComponent<Town>().Workshops;
                    for (int i = 0; i < workshops.Length; i++)
                    {
                        if (workshops[i].Tag == agentNavigator.SpecialTargetTag)
                        {
                            return workshops[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both behaviours are looked up on the first condition call and reused after that.
        /// </summary>
        private WorkshopsCharactersCampaignBehavior wccb = null;
        private WorkshopsCampaignBehavior wcb = null;
        private bool conversation_shopworker_tell_player_workshoptype_on_condition()
        {
            if (wccb == null) wccb = Campaign.Current.GetCampaignBehavior<WorkshopsCharactersCampaignBehavior>();
            if (wcb == null) wcb = Campaign.Current.GetCampaignBehavior<WorkshopsCampaignBehavior>();

            Workshop workshop = FindCurrentWorkshop(ConversationMission.OneToOneConversationAgent);
            Settlement settlement = workshop.Settlement;
            Workshop[] workshops = settlement.GetComponent<Town>().Workshops;
            // Stays -1 if the workshop is not in the array; the loop compares references and keeps
            // the last match.
            int indexOfCurrentWorkshop = -1;
            for (int i = 0; i < workshops.Length; i++)
            {
                if (workshops[i] == workshop)
                {
                    indexOfCurrentWorkshop = i;
                }
            }
            WorkshopType bestWorkshopType = null;
            string workshopTypeName = "MOD_DONE_BROKED_ITSELF";
            if(indexOfCurrentWorkshop > -1)
            {
                Type workshopBehaviorType = wcb.GetType();
                // Calls the non-public instance method with the settlement and the index as
                // arguments; InvokeMember throws if no such method is found.
                bestWorkshopType = (WorkshopType)workshopBehaviorType.InvokeMember("DecideBestWorkshopType", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, wcb, new object[] { settlement, indexOfCurrentWorkshop });
            }
            // The worker says "NULL" when no index was found or the method returned null.
            workshopTypeName = bestWorkshopType != null ? bestWorkshopType.Name.ToString() : "NULL";
            MBTextManager.SetTextVariable("WORKSHOPTYPE", workshopTypeName, false);

            // Always true, so the reply is offered every time the question is asked.
            return true;
        }

        public static readonly BestWorkshopTypeBehaviour Instance = new BestWorkshopTypeBehaviour();
    }
}
