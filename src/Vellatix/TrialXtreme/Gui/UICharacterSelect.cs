/*
 * Shows a second rider as a preview while the customizer's own rider is hidden, fills the price
 * labels and the locked view from that preview's info, and on apply either buys the skin through
 * the server or applies it directly. OnShow creates the preview in _skin before updatePrice reads
 * it, and OnHide turns the hidden renderers back on. After a successful buy, or when no buy is
 * needed, HandleBuy saves the customization, resets the rider with the descriptor's parts and goes
 * back a frame.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
public class UICharacterSelect : MonoBehaviour
{
	[SerializeField]
	private UILabel _priceCoinsSingleLabel;
	[SerializeField]
	private UILabel _priceCoinsDuoLabel;
	[SerializeField]
	private UILabel _priceFameLabel;
	[SerializeField]
	private GameObject _duoPriceGameObject;
	[SerializeField]
	private GameObject _singlePriceGameObject;
	[SerializeField]
	private UIButton _applyButton;
	[SerializeField]
	private UIButton _buyButton;
	[SerializeField]
	private Animation _priceAnimation;
	[SerializeField]
	private GameObject _lockedView;
	[SerializeField]
	private GameObject _unlockedView;
	[SerializeField]
	private UILabel _lockMessage;
	[SerializeField]
	private UIFrameInfo _packagesFrame;
	[SerializeField]
	private Asset _contextNotificationLevelCups;
	
	private CharacterSkin _currentSkin;
	
	/// <summary>
	/// Generated preview rider; its info supplies prices, lock state, required stars and the asset
	/// that is bought or applied.
	/// </summary>
	private CharacterSkin _skin;
	
	private void OnShow()
	{
		if (MotoCustomizer.instance && MotoCustomizer.instance.skin)
		{
			// Hides the current rider by disabling its renderers instead of deactivating it, so
			// OnHide can re-enable the same objects.
			MotoCustomizer.instance.skin.GetComponentsInChildren<Renderer>().ForEach(rend => rend.enabled = false);
		}
		
		_skin = MotoCustomizer.instance.GenerateSecondRider();
		_currentSkin = MotoCustomizer.instance.CharacterSkin;
		
		updatePrice();
		
		_skin.gameObject.SetActive(true);
		
		// Progress is shown as total stars done over stars required, for example 12/30.
		_lockMessage.text = string.Format("{0}/{1}", Package.totalStarsDoneCount, _skin.info.stars);
		_lockedView.SetActive(!_skin.info.isUnlocked);
		_unlockedView.SetActive(false);
	}
	
	private void OnHide()
	{
		_skin.gameObject.SetActive(false);
		
		if (MotoCustomizer.instance && MotoCustomizer.instance.skin)
		{
			MotoCustomizer.instance.skin.GetComponentsInChildren<Renderer>().ForEach(rend => rend.enabled = true);
		}
	}
	
	private void updatePrice()
	{	
		_priceCoinsSingleLabel.text = StringUtils.FormatPrice(CalculatePrice(false));
		_priceCoinsDuoLabel.text = StringUtils.FormatPrice(CalculatePrice(false));
		_priceFameLabel.text = StringUtils.FormatPrice(CalculatePriceFame());
		
		// A fame price above zero switches to the two-price layout; zero keeps the single coin
		// price.
		if(CalculatePriceFame() > 0)
		{
			_duoPriceGameObject.SetActive(true);
			_singlePriceGameObject.SetActive(false);
		}
		else
		{
			_duoPriceGameObject.SetActive(false);
			_singlePriceGameObject.SetActive(true);
		}
		
		// Only locked skins play the price animation, and the apply button shows only when nothing
		// needs buying.
		if(NeedBuy())
		{
			_priceAnimation.gameObject.SetActive(true);
			_priceAnimation.Play("TurnClockwise");
		}
		else if(!NeedBuy())
		{
			_priceAnimation.gameObject.SetActive(false);
		}
		
		_applyButton.gameObject.SetActive(!NeedBuy());
		_buyButton.gameObject.SetActive(false);
	}
	
	private int CalculatePrice(bool withoutSo)
	{
		// Unity's bool check makes a missing or destroyed preview cost 0.
		return _skin ? _skin.info.priceCoins : 0;
	}
	
	private int CalculatePriceFame()
	{
		return _skin ? _skin.info.priceFame : 0;
	}
	
	private bool NeedBuy()
	{
		// Locked skins need buying; with no preview skin this logs an error and reports false.
		if (_skin) return !_skin.info.isUnlocked;
		
		Debug.LogError("Error. No skin on character select.");
		return false;
	}
	
	protected void G_Apply()
	{
		int price = CalculatePrice(false);
		int priceFame = CalculatePriceFame();
		
		// Re-enabled by the third CheckMoney callback or once the customization update completes.
		_buyButton.isEnabled = false;
		
		
		if (NeedBuy())
		{
			UIHelper.instance.CheckMoney(price, priceFame,
           	() => {
				GameServer.AssetsBuy(new [] { _skin.info }, (bool res) => HandleBuy(res));
			},
			null,
			() => {
				_buyButton.isEnabled = true; 
			});
		}
		else
		{
			HandleBuy(true);
		}
	}
	
	private void HandleBuy(bool res)
	{
		// this turns false once the component is destroyed, so a late server reply does nothing.
		if(res && this)
		{
			CharacterInfo.Descriptor descriptor = Config.GetCharacterDescriptor(_skin.info);
			
			Vellatix.Gui.UI.instance.ExecuteInFade(() => {
				// done stays false until the server callback sets it, so the object returned to
				// ExecuteInFade reports completion only then.
				ServerResponse response = new ServerResponse {
					done = false
				};
				
				GameServer.UpdateCustomization(_skin.info, descriptor, (bool done) =>
				{
					_buyButton.isEnabled = true;
					// The rider is reset and given the descriptor's active parts before the frame
					// goes back.
					_currentSkin = MotoCustomizer.instance.ResetRider();
					_currentSkin.SetParts (descriptor.activeParts);
										
					PressBack ();
					
					response.done = true;
				});
				
				return response;
			});
		}
	}
	
	protected void PressBack()
	{
		GetComponent<UIFrame>().Back();
	}
	
	private void G_ShowRestrictionMessage()
	{		
		Vellatix.Gui.UI.instance.ShowCustomNotification(
			(bool ok) => {
				// The packages frame opens only on a positive answer; the skin's required stars
				// are passed as the notification argument.
				if (ok) _packagesFrame.Show();
			},
			_contextNotificationLevelCups,
			false,
			_skin.info.stars
		);
	}
}

}
