/*
 * Game-server command that marks one or more wizards as completed and, once the server accepts,
 * records them on the local user.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Quests
{
    public class AddCompletedWizardCmd : GameCmdNoResult<WizardKindId[]>
    {
        private readonly WizardKindId[] _wizards;

        public AddCompletedWizardCmd(params WizardKindId[] wizards)
        {
            EventCategory = EventCategory.Quests;

            _wizards = wizards;
            Init("AddCompletedWizard", wizards);
        }

        protected override bool OnStarting()
        {
            // Returns true only when every listed wizard already counts as completed in the user's
            // quests; one incomplete wizard gives false, and an empty list gives true.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                foreach (var wizard in _wizards)
                {
                    if (!user.Quests.IsWizardCompleted(wizard))
                        return false;
                }
            }

            return true;
        }

        protected override void OnOk()
        {
            // Runs after the server accepts, adding each wizard through an edit context.
            using (var user = AppModel.EditUser())
            {
                foreach (var wizard in _wizards)
                {
                    user.Quests.AddCompletedWizard(wizard);
                }
            }
        }
    }
}
