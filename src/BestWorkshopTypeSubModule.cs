/*
 * Adds the workshop dialogue behaviour only to campaign games: at game start, a Campaign game type
 * gets its starter cast to CampaignGameStarter, and the shared behaviour instance is added.
 */
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace BestWorkshopType
{
    public class BestWorkshopTypeSubModule : MBSubModuleBase
    {

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            Campaign campaign = game.GameType as Campaign;
            if (campaign != null)
            {
                CampaignGameStarter cgs = (CampaignGameStarter)gameStarterObject;
                AddBehaviours(cgs);
            }
        }

        private void AddBehaviours(CampaignGameStarter cgs)
        {
            cgs.AddBehavior(BestWorkshopTypeBehaviour.Instance);
        }

    }
}
