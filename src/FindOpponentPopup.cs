/*
 * Handles a text-entry popup for four admin tools that run on a typed screen name: pick a PvP
 * opponent, log in as another account, save the game state, or save the PvP game state. Setup
 * picks the mode and its texts. OnOpen turns the label into an editable field, and typing enables
 * Confirm once the name has at least four characters. Confirm queues the matching admin
 * transaction, and each callback either acts on the result or reopens the field after a "not
 * found" message.
 */
using System;

public class FindOpponentPopup : PopupBehavior
{
	public const int ACCOUNT_NAME_CHARACTER_MIN = 4;

	public static string FIND_OPPONENT_MODE = "FindOpponent";
	public static string ASSUME_IDENTITY_MODE = "AssumeIdentity";
	public static string SAVE_BLOB_MODE = "SaveBlob";
	public static string SAVE_PVP_BLOB_MODE = "SavePVPBlob";

	public UILabel TitleText;
	public UILabel NameText;
	public UILabel ErrorText;
	public UILabel DescriptionText;
	public UIInput NameField;
	public UIButton ConfirmButton;
	/// <summary>
	/// Set on submit, so the click that ends editing is swallowed by the interceptor rather than
	/// closing every popup.
	/// </summary>
	private bool ignoreClick;
	/// <summary>
	/// Interceptor clicks are ignored until OnOpen has run.
	/// </summary>
	private bool isOpen;
	private string mode;

	public void Setup(string mode)
	{
		// This placeholder is copied into the field on open, so the field starts with it as its
		// text.
		NameText.text = "Screen Name";

		ConfirmButton.isEnabled = false;
		ignoreClick = false;
		isOpen = false;
		this.mode = mode;

		// Any mode other than the three named ones falls through to "Find Opponent", here and
		// again in OnConfirm.
		if (mode == ASSUME_IDENTITY_MODE) {
			TitleText.text = "Assume Identity";
			DescriptionText.text = "This development tool allow you to login as the given screen name";
		} else if (mode == SAVE_BLOB_MODE || mode == SAVE_PVP_BLOB_MODE) {
			TitleText.text = "Save Blob";
			if ( mode == SAVE_PVP_BLOB_MODE ){
				TitleText.text = "Save PVP Blob";
			}
			DescriptionText.text = "This tool allows you to save this game state as a particular screen name - Any existing blob with the given name will be stomped";
		} else {
			TitleText.text = "Find Opponent";
			DescriptionText.text = "This development tool will set your next pvp match to the given screen name";
		}

		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public override void OnOpen()
	{
		base.OnOpen();
		OnNameHeroClick();
		isOpen = true;
	}

	public override void OnInterceptorClick()
	{
		if (!isOpen) {
			return;
		}

		if (ignoreClick) {
			ignoreClick = false;
		} else {
			ServiceLocator.UIManager.CloseAllPopups(true);
		}
	}

	public void OnNameHeroClick()
	{
		NameField.value = NameText.text;
		NameField.isSelected = true;
		NameText.gameObject.SetActive(false);
		NameField.gameObject.SetActive(true);
	}

	public void OnTyping()
	{
		if (NameField.gameObject.activeSelf) {
			NameField.validation = UIInput.Validation.Name;
			// For example, "Bob" (3 characters) leaves Confirm disabled, while "Bobby" (5) enables
			// it.
			ConfirmButton.isEnabled = NameField.text.Length >= ACCOUNT_NAME_CHARACTER_MIN;
		}
	}

	public void OnSubmitName()
	{
		ignoreClick = true;
		NameText.gameObject.SetActive(true);
		NameText.text = NameField.value;
		NameField.gameObject.SetActive(false);
	}

	public void OnConfirm()
	{
		if (!ConfirmButton.isEnabled) {
			return;
		}

		// The name is trimmed before sending, so a name that is all spaces reaches the empty check
		// and shows the enter-a-name message.
		string name = NameText.text.Trim();

		if (string.IsNullOrEmpty(name)) {
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("screenname_enter"), FlyupTextBehavior.DEFAULT, "FlyupText");
			return;
		}

		if (mode == ASSUME_IDENTITY_MODE) {
			new AdminAssumeIdentityTransaction(name)
			{
				SuccessCallback = OnAssumeIdentityReturned
			}
			.queue();
		} else if (mode == SAVE_BLOB_MODE) {
			new AdminSaveBlobTransaction(name,false)
			{
				SuccessCallback = OnSaveBlobTransactionReturned
			}
			.queue();
		} else if (mode == SAVE_PVP_BLOB_MODE) {
			new AdminSaveBlobTransaction(name,true)
			{
				SuccessCallback = OnSaveBlobTransactionReturned
			}
			.queue();
		} else {
			new AdminFindScreenNameTransaction(name) {
				SuccessCallback = OnXactReturned
			}
			.queue();
		}
	}

	public void OnSaveBlobTransactionReturned(BaseTransaction baseXact)
	{
		// Each callback casts to the transaction type it was registered with in OnConfirm.
		AdminSaveBlobTransaction saveBlobXact = baseXact as AdminSaveBlobTransaction;
		if ( saveBlobXact.Successful ){
			ServiceLocator.UIManager.ShowFlyupText("Saved blob as "+saveBlobXact.ScreenName, FlyupTextBehavior.GOLD, "FlyupText");
		} else {
			ServiceLocator.UIManager.ShowFlyupText("Failed to save blob", FlyupTextBehavior.ERROR, "FlyupText");
		}
		Close();
	}

	public void OnAssumeIdentityReturned(BaseTransaction baseXact)
	{
		AdminAssumeIdentityTransaction xact = baseXact as AdminAssumeIdentityTransaction;

		// On a match, the found account's credentials are stored and the game restarts, so the
		// next session logs in as that user.
		if (xact.Found) {
			ServiceLocator.userIdManager.recordAccountCredentials(xact.UserId,xact.AuthHash);
			ServiceLocator.MainGame.Restart();
		} else {
			ServiceLocator.UIManager.ShowFlyupText("Couldn't find a user with screen name "+xact.ScreenName, FlyupTextBehavior.ERROR, "FlyupText");
			NameText.gameObject.SetActive(false);
			NameField.gameObject.SetActive(true);
		}
	}

	public void OnXactReturned(BaseTransaction baseXact)
	{
		AdminFindScreenNameTransaction xact = baseXact as AdminFindScreenNameTransaction;

		if (xact.Found) {

			ServiceLocator.SoundManager.PlayClip("HB Title_Up_Bonus Stinger v1");

			// Only AttackerId is filled, with the found user's id, before the army selection popup
			// is queued and this popup closes.
			PvpBattleResult results = new PvpBattleResult();
			results.AttackerId = xact.UserId;

			AttackPopup attackPopup = ServiceLocator.UIManager.QueuePopup<AttackPopup>("PVPChooseArmyPopupNew",true,true);
			attackPopup.Setup(results);

			this.Close();
		} else {
			ServiceLocator.UIManager.ShowFlyupText("Couldn't find a user with screen name "+xact.ScreenName, FlyupTextBehavior.ERROR, "FlyupText");
			NameText.gameObject.SetActive(false);
			NameField.gameObject.SetActive(true);
		}
	}
}
