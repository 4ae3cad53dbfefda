/*
 * Runs the bike selection and purchase screen. On show it activates the bike model, fills a paged
 * grid with every non-hidden bike ordered by coin price, selects the current bike and refreshes
 * the price, sale badge and stat bars. Selecting a bike goes through the shared MotoCustomizer and
 * MotoUpgradeFake singletons; updateControls then restarts a coroutine that prices the bike with
 * any live special offer and fills three stat bars cloned in Awake. Apply either buys the unbought
 * assets after a money check and saves the customization, or only saves it, then returns to the
 * stored back frame or the previous frame. Hiding resets both singletons and the test-drive bike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIMotoChange : MonoBehaviour {

		[SerializeField]
		private UILabel _price;
		[SerializeField]
		private UILabel _buy;
		[SerializeField]
		private UILabel _apply;
		private UIProgressWidget maxSpeed;
		private UIProgressWidget accel;
		private UIProgressWidget jump;

		[SerializeField]
		private UIPagedGrid _motosGrid;
		[SerializeField]
		private UIMotoInfoStub _motosViewSource;
		[SerializeField]
		private Animation priceAnimation;

		[SerializeField]
		private UIProgressWidget progressWidgetSource;
		[SerializeField]
		private Transform maxSpeedPoint;
		[SerializeField]
		private Transform accelSourcePoint;
		[SerializeField]
		private Transform jumpSourcePoint;

		[SerializeField]
		private UIFrameInfo motoUpgrade;

		[SerializeField]
		private UICameraRotator cameraRotator;
		[SerializeField]
		private UIButton testDrive;
		[SerializeField]
		private LevelInfo testDriveLevel;

		[SerializeField]
		private GameObject _saleObject;
		[SerializeField]
		private UILabel _salePercent;
		[SerializeField]
		private UILabel _saleTimer;
		[SerializeField]
		private UIButton _buyButton;

		[SerializeField]
		private GameObject _enterClubButton;

		private MotoCustomizer _custom;
		private MotoUpgradeFake _motoUpgradeFake;
		/// <summary>
		/// Need-to-buy state from the previous refresh; the price animation starts only when it
		/// turns true and hides when it turns false.
		/// </summary>
		private bool _lastNeedBuy;
		private UIFrame _frame;
		private Features _features;
		/// <summary>
		/// Frame to return to after Apply or back; null falls back to UI.Back.
		/// </summary>
		private UIFrameInfo _backFrame;
		private SpecialOffer _motoSpecialOffer;

		private void Awake() {
			_frame = GetComponent<UIFrame>();
			_custom = MotoCustomizer.instance;
			_motoUpgradeFake = MotoUpgradeFake.instance;

			// Three stat bars are cloned from one template at their anchors, with scale reset to
			// one after each clone.
			maxSpeed = progressWidgetSource.Clone(maxSpeedPoint);
			maxSpeed.transform.localScale = Vector3.one;
			accel = progressWidgetSource.Clone(accelSourcePoint);
			accel.transform.localScale = Vector3.one;
			jump = progressWidgetSource.Clone(jumpSourcePoint);
			jump.transform.localScale = Vector3.one;
		}
	
		private void OnEnable() {
			UIArrows.turnLeft += OnArrowLeft;
			UIArrows.turnRight += OnArrowRight;

			// _features stays null until the first OnShow, so re-enabling refreshes only after the
			// screen has been shown once.
			if (_features) {
				updateControls();
			}
		}

		private void OnDisable() {
			UIArrows.turnLeft -= OnArrowLeft;
			UIArrows.turnRight -= OnArrowRight;
		}

		protected void OnShowArgs(UIFrameInfo backFrame) {
			// A plain OnShow keeps whatever back frame was stored earlier; only this entry point
			// replaces it.
			_backFrame = backFrame;
			OnShow();
		}

		protected void OnShow() {
			// Shows the bike model and hides the character; OnHide shows the character again.
			_custom.skin.gameObject.SetActive(true);
			_custom.CharacterSkin.gameObject.SetActive(false);
			_features = _custom.skin.GetComponent<Features>();
			priceAnimation.gameObject.SetActive(false);
			updateControls();
			
			// A bike chosen for a test drive is preselected; ResetParts clears it on hide.
			if (Config.testDriveMoto) {
				SelectBike(Config.testDriveMoto);
			}
			Fill();
			ShowGenralView();
		}
		private void OnHide() {
			ResetParts();
			if (_custom.CharacterSkin) {
				_custom.CharacterSkin.gameObject.SetActive(true);
			}
		}

		private void updateControls() {
			// Stops every coroutine on this behaviour, the sale countdown included, so one refresh
			// and at most one countdown run at a time.
			StopAllCoroutines();
			StartCoroutine(updateControlsInSec());
			UICurrentFrameLabel.changeTitle(_custom.moto.GetString("title"));
		}

		private IEnumerator updateControlsInSec() {
            Debug.Log("updateControlsInSec");
			Debug.Log("_custom.price == " + _custom.bikePrice);
			int price = _custom.bikePrice;
			_motoSpecialOffer = Shop.GetSpecialOffer(_custom.moto);
			// A live offer replaces a positive base price with its floored newPrice; the percent
			// is truncated, e.g. priceCoins 1000 and newPrice 750 gives 100 - 75 = 25.
			if (_motoSpecialOffer == null || price <= 0 || !_motoSpecialOffer.isLive) {
				_saleObject.SetActive(false);
			} else {
				_saleObject.SetActive(true);
				price = Mathf.FloorToInt(_motoSpecialOffer.newPrice);
				_salePercent.text = ((int)(100f - (_motoSpecialOffer.newPrice / (float) _custom.moto.priceCoins) * 100f)).ToString();
				_saleTimer.text = StringUtils.HoursToString(_motoSpecialOffer.secondsRemain);
				StartCoroutine("UpdateSeconds");
			}
            Debug.Log("price == " + price);
			_price.text = StringUtils.FormatPrice(price);
			// The club button shows only for bikes with a coin price that the profile has not
			// marked bought.
			_enterClubButton.SetActive((_custom.moto.priceCoins > 0) && !Profile.ProfileGetBool(_custom.moto, "bought"));

			if (needBuy() && !_lastNeedBuy) {
				priceAnimation.gameObject.SetActive(true);
				priceAnimation.Play("TurnClockwise");
			} else if (!needBuy() && _lastNeedBuy) {
				priceAnimation.gameObject.SetActive(false);
			}
			_lastNeedBuy = needBuy();
			_buy.gameObject.SetActive(needBuy());
			_apply.gameObject.SetActive(!needBuy());

			// The stat bars are filled after one frame's wait, from the Features of the skin
			// selected when the refresh started.
			yield return null;
			maxSpeed.SetProgress(_features.GetValue(Feature.Key.Speed));
			accel.SetProgress(_features.GetValue(Feature.Key.Power));
			jump.SetProgress(_features.GetValue(Feature.Key.Jump));
		}

		private IEnumerator UpdateSeconds() {
			// Updates the timer every 0.2 s; when the offer expires, updateControls stops this
			// loop and reprices without the sale.
			while (_motoSpecialOffer.secondsRemain > 0) {
				_saleTimer.text = StringUtils.HoursToString(_motoSpecialOffer.secondsRemain);
				yield return new WaitForSeconds(0.2f);
			}
			updateControls();
		}

		public void SelectBike(MotoInfo bike)
		{
			// Choosing the bike already selected does nothing and skips the refresh.
			if (bike == _custom.moto) {
				return;
			}
			_custom.SelectBike(bike);
			_motoUpgradeFake.SelectBike(bike);
			_features = _custom.skin.GetComponent<Features>();
			updateControls();
		}

		private bool needBuy() {
			return !_custom.moto.isBought;
		}

		protected void Apply() {
			// The balance check uses the live offer's floored price, otherwise bikePrice.
			var priceToShow = (_motoSpecialOffer != null && _motoSpecialOffer.isLive)
			                 ? Mathf.FloorToInt(_motoSpecialOffer.newPrice)
			                 : _custom.bikePrice;
         
			if (needBuy()) {
				// Disabled while buying; it is re-enabled by CheckMoney's last callback or after
				// the customization is saved.
				_buyButton.isEnabled = false;
				var go = (Action) (() => {
					// After a successful purchase: analytics sinks for each active part and the
					// bike, the offer marked bought, then the customization saved inside a fade
					// before refreshing and going back.
					GameServer.AssetsBuy(_custom.unboughtAssets, (bool res) => {
						// this guards against the screen being destroyed before the purchase reply
						// arrives.
						if (res && this) {
							_custom.activeParts.ForEach(p => {
								Analytics.AnalyticsHelper.instance.CurrencyFlowSink(p.priceCoins, "Upgrade", p.name);
							});
							Analytics.AnalyticsHelper.instance.CurrencyFlowSink(_custom.moto.price, "Bike", _custom.moto.name);
							if (_motoSpecialOffer != null) {
								_motoSpecialOffer.isBought = true;
							}
							UI.instance.ExecuteInFade(() => {
								var response = new ServerResponse { done = false };
								GameServer.UpdateCustomization(_custom.descriptor.info, _custom.descriptor, (bool done) => {
									_buyButton.isEnabled = true;
									updateControls();
									PressBack();
									response.done = true;
								});
								return response;
							});
						}
					});
				});
				UIHelper.instance.CheckMoney(priceToShow, go, null, () => {
					_buyButton.isEnabled = true;
				});
			} else {
				UI.instance.ExecuteInFade(() => {
					var response = new ServerResponse { done = false };
					GameServer.UpdateCustomization(_custom.descriptor.info, _custom.descriptor, (bool done) => {
						PressBack();
						response.done = true;
					});
					return response;
				});
			}
		}

		protected void PressBack() {
			if (_backFrame == null) {
				UI.instance.Back();
			} else {
				_backFrame.Show(null);
			}
		}

		private void ResetParts() {
			Config.testDriveMoto = null;
			_custom.Reset();
			_motoUpgradeFake.Reset();
		}

		public void Fill() {
			var availableBikes = Assets.GetItems<MotoInfo>().Where(bike => !bike.hidden).SortToList(p => p.priceCoins);

			// Old cells are destroyed immediately so Reposition and the choose list see only the
			// new cells.
			foreach(var toDelete in _motosGrid.GetComponentsInChildren<UIMotoInfoStub>()) {
				DestroyImmediate(toDelete.gameObject);
			}
			
			var selectList = _motosGrid.GetComponent<UIChooseList>();
			var table = _motosGrid.transform;
			
			var counter = 0;
			
			Transform selectedNode = null;
			foreach (var bike in availableBikes) {
				var cell = _motosViewSource.Clone(table);
				cell.transform.localScale = Vector3.one;
				// Names are zero-padded in list order, e.g. Bike000, Bike001, so name order
				// matches price order.
				cell.name = string.Format("Bike{0:000}", counter++);
				cell.Init(selectList, bike);
				
				if (_custom.moto == bike) {
					selectedNode = cell.transform;
				}
			}
			
			_motosGrid.Reposition();

			selectList.Init(_motosGrid.arrangement, _motosGrid.pageRealWidth, _motosGrid.pageRealHeight);
			// selectedNode stays null when the current bike is not in the list, for example when
			// it is hidden, and then no page is selected.
			if (selectedNode) {
				_motosGrid.GetComponent<UIChooseList>().SelectItem(selectedNode.parent, true, true);
			}

			updateControls();
		}

		private void ShowGenralView() {
			var swap = KeyPointUtils.GetPoint("Moto_Bike", "Pos");
			_frame.ShowKeyPoint(swap);
		}

		public void TestDrive() {
			print("Test drive");
			UIHelper.instance.TestBike(testDriveLevel, _custom.moto);
		}

		private void G_TakePhoto() {
			UIHelper.instance.TakeScreenshot(screenshotFilePath => UIHelper.instance.ShowScreenshotFrame(screenshotFilePath));
		}

		private void OnArrowRight() {
		}

		private void OnArrowLeft() {
		}

		private void OnApplicationPause(bool pause) {
			// On resume the price and sale timer are refreshed, since time passed while paused.
			if (!pause) {
        		Debug.Log("UNPAUSE");   
				updateControls();
			}
		}
	}
}
