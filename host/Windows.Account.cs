// The account, inbox, activation-code and store windows' own lines: what their code needs beyond the builder's children.
using UnityEngine;

public static partial class Windows
{
	static void AccountWindows()
	{
		// Registration colours the text of the e-mail and nickname inputs by their availability.
		RegisterGUI register = Get<RegisterGUI>("RegisterGUI");
		foreach (UIInput input in new[] { register.NicknameInput, register.EmailInput })
		{
			input.label = Prefabs.Add<UILabel>("Label", input.gameObject);
		}

		// The store's stage carousel centres the next stage's picture in its scroll view.
		IAPStoreGUI store = Get<IAPStoreGUI>("StoreGUI");
		store.secondTexture.transform.SetParent(Prefabs.Add<UICenterOnChild>("Grid", store.ScrollView.gameObject).transform, false);
	}
}
