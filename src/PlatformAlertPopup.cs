/*
 * Asks the player how to proceed with a platform account. When needsNewAccount is true it offers a
 * new game; otherwise it offers to load an existing game, described by screen name and level.
 * Setup stores that choice and the new id and hash, and fills the localized texts. OnConfirm
 * writes the chosen credentials to persistence, or blanks them for a new game. It then saves and
 * queues a RebindPlatformIdTransaction.
 */
using UnityEngine;

public class PlatformAlertPopup : PopupBehavior
{
    public UILabel HeaderLabel;
    public UILabel BodyLabel;
    public UILabel ConfirmLabel;
    public UILabel WarnLabel;
    public UILabel AskLabel;

    private bool unboundAccount;
    private string newId;
    private string newHash;

    public void Setup(bool needsNewAccount, string newId, string newHash, string screenName, int level)
    {
        unboundAccount = needsNewAccount;
        // The new id and hash are kept for OnConfirm and are written only in the load path.
        this.newId = newId;
        this.newHash = newHash;

        HeaderLabel.text = JB.Loc("account_gpgs_header");

        if (needsNewAccount)
        {
            ConfirmLabel.text = JB.Loc("new_game_label");
            BodyLabel.text = JB.Loc("account_gpgs_body2");
        }
        else
        {
            ConfirmLabel.text = JB.Loc("load_label");

            // A null or empty screen name switches to the texts that show only the level.
            if(string.IsNullOrEmpty(screenName))
            {
                BodyLabel.text = JB.LocWithParams("account_gpgs_body3", Hash.Create("level", level.ToString()));
            }
            else
            {
                BodyLabel.text = JB.LocWithParams("account_gpgs_body", Hash.Create("player", screenName, "level", level.ToString()));
            }

            // WarnLabel is set only in the load path when no platform account exists; otherwise it
            // keeps its prefab text.
            if (!ServiceLocator.PlatformGamingNetworkManager.HasPlatformAccount)
            {
                WarnLabel.text = JB.Loc("account_gpgs_subwarn").ApplyMacros();
            }

            if(string.IsNullOrEmpty(screenName))
            {
                AskLabel.text = JB.Loc("account_ask_load");
            }
            else
            {
                AskLabel.text = JB.LocWithParams("account_ask_load_name", Hash.Create("player", screenName));
            }
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    public void OnConfirm()
    {
        // The new-game path blanks the stored token and platform id. The load path stores newHash
        // as the token and newId as the platform id.
        if (unboundAccount)
        {
            //new game
            ServiceLocator.persistence.setProperty(UserIdentificationManager.ACCOUNT_AUTH_TOKEN, string.Empty);
            ServiceLocator.persistence.setProperty(UserIdentificationManager.ACCOUNT_PLATFORM_USER_ID, string.Empty);
            ServiceLocator.persistence.saveAll();
        }
        else
        {
            //load game from google
            ServiceLocator.persistence.setProperty(UserIdentificationManager.ACCOUNT_AUTH_TOKEN, newHash);
            ServiceLocator.persistence.setProperty(UserIdentificationManager.ACCOUNT_PLATFORM_USER_ID, newId);
            ServiceLocator.persistence.saveAll();
        }

        // Queued after saveAll in both branches, so the credentials are already written to
        // persistence when the rebind is queued.
        RebindPlatformIdTransaction rebind = new RebindPlatformIdTransaction();
        rebind.queue();
    }
}
