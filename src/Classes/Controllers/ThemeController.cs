/*
 * Builds and runs the theme screen. The constructor wires a two-state FSM and starts it in
 * Initialising, which creates one sticker and one puzzle button per puzzle of the theme. It sets
 * each button's play, replay or unlock state and its background from saved progress, and either
 * places the sticker on the background at its saved spot or parents it inside its button. It then
 * subscribes the view's back, share, panel and unlock events and moves to Idling, which registers
 * the back button and puzzle selection. m_stickers and m_puzzleButtons are filled in step, so one
 * index addresses a sticker and its button.
 */
namespace TelmeLor
{
	using FrameworkOverlay;

	using CoreFramework;

	using DG.Tweening;
	using LinkPix;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;

	public sealed class ThemeController : SceneController 
	{
		//== Properties

		public ThemeController(LocalDirector localDirector, ThemeView mainView, ThemeData themeData) : 
			base(localDirector, mainView, SceneIdentifiers.k_mainMenu)
		{
			// Services and the sticker factory are fetched before m_fsm.Start, so they are already
			// set when the Initialising state callback uses them.
			m_themeView = mainView;
			m_themeData = themeData;

			MetadataService metaDataService = GlobalDirector.Service<MetadataService>();
			m_puzzleDataLoader = metaDataService.GetLoader<PuzzleData>() as PuzzleDataLoader;
			m_gameProgressService = GlobalDirector.Service<GameProgressService>();
			m_stickerFactory = localDirector.GetFactory<StickerFactory>();

			m_fsm = new FSM<ControllerFSM>();
			// Idling binds an exit callback as well, so the back button registered on entering it
			// is unregistered on leaving.
			m_fsm.AddStateBinding(ControllerFSM.State.Initialising, StartInitialisingState);
			m_fsm.AddStateBinding(ControllerFSM.State.Idling, StartIdlingState, null, EndIdlingState);

			// The main menu scene is unloaded and the theme's scene holder shown before the FSM
			// begins building the puzzle list.
			m_sceneService.UnloadScene(SceneIdentifiers.k_mainMenu);
			m_themeView.m_sceneHolder.SafeSetActive(true);
			// Initialising ends by firing Action.Idle, the only transition ControllerFSM defines.
			m_fsm.Start(ControllerFSM.State.Initialising);
		}

		public void Awake()
		{
		}

		public override void Update()
		{
			// The FSM is advanced once per controller Update.
			m_fsm.Update();            
		}

		public override void OnDispose()
		{
			base.OnDispose();
		}

		private void StartInitialisingState()
		{
			m_popupService = GlobalDirector.Service<PopupService>();
			m_localisationService = GlobalDirector.Service<LocalisationService>();

			// ThemeUserData, keyed by theme name, holds the saved background position and stacking
			// priority of each placed sticker.
			m_themeUserData = new ThemeUserData(m_themeData.m_themeName);

			// Buttons and stickers are made in the order this list returns, and that order fixes
			// the shared index of m_stickers and m_puzzleButtons.
			List<PuzzleData> puzzles = m_puzzleDataLoader.GetAllItemsWithTheme(m_themeData.m_themeName);
			foreach(PuzzleData puzzle in puzzles)
			{
				// For example, theme "hall" with index "3" gives "Sticker_hall_3". The same name
				// keys ThemeUserData and ThemeData.GetSticker.
				var stickerName = "Sticker_" + m_themeData.m_themeName + "_" + puzzle.m_index;
				StickerController sticker = m_stickerFactory.CreateSticker(stickerName);

				GameObject buttonGo = ResourceUtils.LoadAndInstantiateGameObject(k_puzzleButtonPrefab, puzzle.m_id);
				PuzzleButtonView buttonView = buttonGo.GetComponent<PuzzleButtonView>();
				buttonView.m_name.text = string.Format(m_localisationService.GetGameText("PuzzleNumber"), puzzle.m_index);
				buttonView.m_puzzleData = puzzle;
				// The silhouette shown in the button reuses the sticker's own sprite.
				buttonView.m_stickerSilhouetteImage.sprite = sticker.m_stickerView.m_image.sprite;
				buttonView.m_sticker = sticker;
				buttonView.m_size.text = string.Format(m_localisationService.GetGameText("ThemButtonPuzzleSize"), puzzle.m_width, puzzle.m_height);

				PuzzleProgressData progress = new PuzzleProgressData(puzzle.m_id);
				string time = string.Empty;
				// Play time is in seconds, as the multiply by TicksPerSecond shows. At 3600 or
				// more, the default GetTimeString format is used. Below that, an explicit
				// two-field pattern is passed.
				if(progress.m_playTime >= 3600)
				{
					// over a hour
					time = TextUtils.GetTimeString(new System.TimeSpan((long)progress.m_playTime * System.TimeSpan.TicksPerSecond));
				}
				else
				{
					time = TextUtils.GetTimeString(new System.TimeSpan((long)progress.m_playTime * System.TimeSpan.TicksPerSecond), "{1:00}:{0:00}");
				}
					
				buttonView.m_time.text = string.Format(m_localisationService.GetGameText("ThemeButtonPuzzleTime"), time);

				// Integer division maps difficulty to stars: 0 gives 0, 1 and 2 give 1, 3 and 4
				// give 2, 5 gives 3. m_difficulty must hold at least that many entries.
				int stars = (puzzle.m_difficulty+1) / 2;
				for(int i=0; i < stars; ++i)
				{
					buttonView.m_difficulty[i].SafeSetActive(true);
				}

				// The sticker index is the 1-based puzzle index minus one, so index "1" checks
				// sticker 0. A complete puzzle swaps Play for Replay.
				bool complete = m_gameProgressService.IsStickerComplete(m_themeData.m_themeName, int.Parse(puzzle.m_index) - 1);
				if(complete)
				{
					buttonView.m_playButton.SafeSetActive(false);
					buttonView.m_replayButton.SafeSetActive(true);
				}
                
				// Partial progress shows completed cells over width times height. For example, 30
				// cells on a 10 by 10 grid gives 0.3.
				if(progress.m_hasProgress) 
				{
					buttonView.m_backgroundNotStarted.SafeSetActive(false);
					buttonView.m_backgroundNotComplete.SafeSetActive(true);

					int progressNum = progress.CountCompletedCells();
					int totalNum = puzzle.m_width * puzzle.m_height;
					
					buttonView.SetProgress((float)progressNum / totalNum);
				}

                // A puzzle is locked only when neither the theme nor this puzzle is unlocked. The
                // overrides below then force zero-based indices 0 to 2 of "hall", and index 0 of
                // any theme, open. OnPuzzleSelected repeats these rules, so change both together.
                bool unlocked = true;
                if (!m_gameProgressService.IsThemeUnlocked(m_themeData.m_themeName) && !m_gameProgressService.PuzzleUnlocked(m_themeData.m_themeName, int.Parse(puzzle.m_index) - 1))
                {
                    unlocked = false;
                }

				//First 2 in hall are unlocked
				if (m_themeData.m_themeName == "hall" && int.Parse(puzzle.m_index) - 1 <= 2)
				{
					unlocked = true;
				}

				// First puzzle is always unlocked
				if (int.Parse(puzzle.m_index) - 1 == 0)
				{
					unlocked = true;
				}

                // A locked button hides both Play and Replay, even when complete, and shows only
                // Unlock.
                if (!unlocked)
                {
                    buttonView.m_playButton.SafeSetActive(false);
					buttonView.m_replayButton.SafeSetActive(false);
					buttonView.m_unlockButton.SafeSetActive(true);
                }

				// An incomplete puzzle's sticker cannot be dragged and is hidden, and the puzzle
				// image shows instead. A complete one gets the complete background.
				if (!complete)
				{
					sticker.m_stickerView.AllowDrag(false);
					sticker.m_stickerView.gameObject.SetActive(false);
					buttonView.m_stickerSilhouetteImage.gameObject.SetActive(false);
					buttonView.m_puzzleImage.gameObject.SetActive(true);
				}
				else
				{
					buttonView.m_backgroundNotStarted.SafeSetActive(false);
					buttonView.m_backgroundNotComplete.SafeSetActive(false);
					buttonView.m_backgroundComplete.SafeSetActive(true);
					buttonView.m_puzzleImage.gameObject.SetActive(false);
				}

				m_themeView.AddPuzzleButton(buttonView);

				// Position sticker if validated
				sticker.m_stickerView.m_shadowImage.gameObject.SetActive(false);
				// A sticker with saved data goes onto the background at its stored position and
				// cannot be dragged until the panel closes.
				if(m_themeUserData.HasSticker(stickerName))
				{
					sticker.m_onBackground = true;
					sticker.m_stickerView.AllowDrag(false);
					m_themeView.AddSticker(sticker.m_stickerView);
					sticker.SetStickerPosition(m_themeUserData.GetStickerPosition(stickerName));
					sticker.m_stickerView.m_icon.gameObject.SetActive(false);
					sticker.m_stickerView.m_image.gameObject.SetActive(true);
					// Double-click is subscribed only while a sticker is on the background.
					// OnStickerStartMoving adds it, and the return popup removes it.
					sticker.OnDoubleClick += OnStickerDoubleClick;
					sticker.m_stickerView.m_animator.PlayAnimation("Sticker_Appear");

					// Mini puzzle
					buttonView.m_stickerSilhouetteImage.gameObject.SetActive(true);
					sticker.m_stickerView.m_image.SetNativeSize();
				}
				else
				{
					// An unplaced sticker lives inside its button's sticker holder.
					sticker.m_onBackground = false;
					sticker.m_stickerView.transform.SetParent(buttonView.m_stickerHolderTransform, false);

					buttonView.m_stickerSilhouetteImage.gameObject.SetActive(false);

					// Was hover drag animation
					if(complete && !m_gameProgressService.DragTutorialDone && !m_themeView.m_dragAnim.gameObject.activeSelf)
					{
						m_themeView.m_dragAnim.transform.SetParent(buttonView.m_dragAnimHolder.transform, false);
						m_themeView.m_dragAnim.gameObject.SafeSetActive(true);						
					}
				}
					
				// Native size is applied in both branches after the sprite image is activated or
				// parented.
				sticker.m_stickerView.m_image.SetNativeSize();

				sticker.OnStartMoving += OnStickerStartMoving;
				sticker.OnEndMoving += OnStickerEndMoving;

				// Both lists get the sticker and button in the same iteration, so index i in each
				// is the same puzzle.
				m_stickers.Add(sticker);
				m_puzzleButtons.Add(buttonView);
			}

			// Need to correctly sort children now that all are there
			foreach(StickerController sticker in m_stickers)
			{
				// Saved priorities are applied only after every sticker exists, because each
				// SetSiblingIndex call shifts the indices of its siblings.
				string id = sticker.m_name;
				if(m_themeUserData.HasSticker(id))
				{
					sticker.m_stickerView.transform.SetSiblingIndex(m_themeUserData.GetStickerPriority(id));
				}
			}

			// Back plays the exit sound, returns to the main menu, and shows the banner when ads
			// are enabled.
			m_themeView.OnBackRequested += () => 
			{
				m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);

				m_sceneService.SwitchToScene(SceneIdentifiers.k_mainMenu);

				if(GameSettings.Instance().AdsEnabled)
				{
					var adService = GlobalDirector.Service<AdService>();
					adService.ShowBanner();
				}
			};
			// Cancel restores the normal UI that OnShareRequested hid.
			m_themeView.OnShareCancelRequested += () => 
			{
				m_themeView.m_shareButtons.SafeSetActive(false);
				m_themeView.m_cameraFlash.SafeSetActive(false);
				m_themeView.m_uiHolder.SafeSetActive(true);
				m_themeView.m_puzzlePanel.SafeSetActive(true);
				m_themeView.m_logo.SafeSetActive(false);

				m_themeView.m_panelAnimator.PlayAnimation("IdleOff");
				
				
			};
			// Confirm shares the PNG that OnShareRequested wrote to the cache location, then
			// restores the same UI state as cancel.
			m_themeView.OnShareConfirmRequested += () =>
			{
				var title = "My Pixel Links picture";
				var message = "";
				var absolutePath = FileSystem.GetAbsolutePath(k_screenshotFilePath, FileSystem.Location.Cache);

				var shareService = new NativeShare();

				shareService.AddFile(absolutePath,"image/png");
				shareService.SetSubject(title).SetText(message);
				shareService.Share();

				// Hide any share buttons and random anim stuff
				m_themeView.m_shareButtons.SafeSetActive(false);
				m_themeView.m_cameraFlash.SafeSetActive(false);
				m_themeView.m_uiHolder.SafeSetActive(true);
				m_themeView.m_puzzlePanel.SafeSetActive(true);
				m_themeView.m_logo.SafeSetActive(false);
				m_themeView.m_panelAnimator.PlayAnimation("IdleOff");
			};
			// Sharing hides the UI and shows the logo and flash, then deletes the old screenshot.
			// After the Flash animation it captures the view's rect and writes it asynchronously.
			// Share buttons appear only once the write completes.
			m_themeView.OnShareRequested += () =>
			{
				m_themeView.m_cameraFlash.SafeSetActive(true);
				m_themeView.m_uiHolder.SafeSetActive(false);
				m_themeView.m_puzzlePanel.SafeSetActive(false);
				m_themeView.m_logo.SafeSetActive(true);

				FileSystem.DeleteFile(k_screenshotFilePath, FileSystem.Location.Cache);

				m_themeView.m_cameraFlash.GetComponent<Animator>().PlayAnimation("Flash", () => 
				{
					// The coroutine handle is kept in m_coroutine.
					m_coroutine = GlobalDirector.ExecuteCoroutine(TakeScreenshot(m_themeView.GetScreenshotRect(), (screenshotData) =>
					{
						FileSystem.WriteBinaryFileAsync(screenshotData, k_screenshotFilePath, FileSystem.Location.Cache, () => 
						{
							m_themeView.m_shareButtons.SafeSetActive(true);
						});
					}));
					
				});
			};
			// While the puzzle panel is open, placed stickers cannot be dragged. Closing it
			// re-enables them.
			m_themeView.OnOpenPanelRequested += () =>
			{
				m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);

				foreach(StickerController stickerController in m_stickers)
				{
					if(stickerController.m_onBackground)
					{
						stickerController.m_stickerView.AllowDrag(false);
					}
				}
			};
			m_themeView.OnClosePanelRequested += () =>
			{
				m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);

				foreach(StickerController stickerController in m_stickers)
				{
					if(stickerController.m_onBackground)
					{
						stickerController.m_stickerView.AllowDrag(true);
					}
				}
			};

            // idx is used both as a position in m_puzzleButtons and as the zero-based puzzle
            // index. This matches the value OnPuzzleSelected passes to Show only while buttons are
            // in puzzle order.
            m_themeView.m_unlockPuzzleView.OnPuzzleUnlocked += (idx) =>
            {                
                PuzzleButtonView buttonView = m_puzzleButtons[idx];

                buttonView.m_playButton.SafeSetActive(true);
                buttonView.m_unlockButton.SafeSetActive(false);

                var themeName = m_themeData.m_themeName;
                m_gameProgressService.UnlockPuzzle(themeName, idx);
            };

			// Do the startup animations here
			m_themeView.m_panelAnimator.PlayAnimation("Intro");

			// The rating flag is one-shot. It is cleared before use, and a rating is requested
			// only if none was requested before.
			if(ThemeLocalDirector.s_showRatingPrompt)
			{
				ThemeLocalDirector.s_showRatingPrompt = false;

				if (!GlobalDirector.Service<RatingService>().Requested)
				{
					GlobalDirector.Service<RatingService>().RequestRating();
				}
			}

			// Moves to Idling, whose enter callback registers the back button and puzzle
			// selection.
			m_fsm.ExecuteAction(ControllerFSM.Action.Idle);
		}

		private void StartIdlingState()
		{
			RegisterBackButton();

			// The puzzle selection handler is added each time Idling is entered.
			m_themeView.OnPuzzleSelected += OnPuzzleSelected;
		}
		private void EndIdlingState()
		{
			UnregisterBackButton();
		}

		// Taking a screenshot
		private IEnumerator TakeScreenshot(Rect snapRect, System.Action<byte[]> callback)
		{
			// Waiting for end of frame lets ReadPixels read the fully rendered frame.
			yield return new WaitForEndOfFrame();

			// Create a texture the size of the screen, RGB24 format
			var tex = new Texture2D((int)snapRect.width, (int)snapRect.height, TextureFormat.RGB24, false);

			// Read screen contents into the texture
			tex.ReadPixels(snapRect, 0, 0);
			// The texture is read back and encoded to PNG bytes, then destroyed. Only the bytes
			// reach the callback.
			tex.Apply();

			// Encode texture into PNG
			var screenshot = tex.EncodeToPNG();
			Object.Destroy(tex);
			callback.SafeInvoke(screenshot);
		}

		private void OnStickerTapped(StickerController stickerController)
		{
		}

		/// <summary>
		/// The first grab of an unplaced sticker moves it onto the background and closes the puzzle
		/// panel. It shows the button's silhouette through the shared list index, then hides the
		/// drag hint and records the tutorial as done.
		/// </summary>
		private void OnStickerStartMoving(StickerController stickerController)
		{
			// First time grabbing a sticker - pick it up off of background
			if(!stickerController.m_onBackground)
			{
				m_themeView.AddSticker(stickerController.m_stickerView);
				stickerController.m_stickerView.m_icon.gameObject.SetActive(false);
				stickerController.m_stickerView.m_image.gameObject.SetActive(true);
				m_themeView.OnClosePuzzlePanelTapped();

				stickerController.m_onBackground = true;
				stickerController.OnDoubleClick += OnStickerDoubleClick;

				// Mini puzzle
				m_puzzleButtons[m_stickers.IndexOf(stickerController)].m_stickerSilhouetteImage.gameObject.SafeSetActive(true);

				// Was hover drag animation
				m_themeView.m_dragAnim.gameObject.SafeSetActive(false);
				m_gameProgressService.SetDragTutorialCompleted();
			}

			// Pickup runs on every drag start, placed or not.
			stickerController.Pickup();
		}

		private void OnStickerEndMoving(StickerController stickerController)
		{
			// The dropped position and the sibling index of every placed sticker are saved, so the
			// stacking order set up during initialising is restored next time.
			m_themeUserData.SetStickerPosition(stickerController.m_name, stickerController.m_stickerView.transform.localPosition);

			foreach(StickerController sticker in m_stickers)
			{
				if(m_themeUserData.HasSticker(sticker.m_name))
				{
					m_themeUserData.SetStickerPriority(sticker.m_name, sticker.m_stickerView.transform.GetSiblingIndex());
				}
			}
			m_themeUserData.Save();
			stickerController.Place();

			// Snap placement icon into position if near one of the placements
			StickerData stickerData = m_themeData.GetSticker(stickerController.m_name);
			if(stickerData!=null)
			{
				Vector2 position = new Vector2(stickerController.m_stickerView.transform.localPosition.x, stickerController.m_stickerView.transform.localPosition.y);
				Vector2 dif = stickerData.m_position - position;
				double dist = System.Math.Sqrt(dif.x * dif.x + dif.y * dif.y);

				UnityEngine.Debug.Log(dist);
				if(dist < k_stickerDistanceThreshold)
				{				
					stickerController.m_stickerView.transform.localPosition = stickerData.m_position;
					m_themeUserData.SetStickerPosition(stickerController.m_name, stickerData.m_position);
					m_themeUserData.Save();
				
					// The snap effect is parented to the theme view and then centred at local
					// zero.
					GameObject go = ResourceUtils.LoadAndInstantiateGameObject(k_SnapEffectPrefab);
					go.transform.SetParent(this.m_themeView.transform);
					go.transform.localPosition = Vector2.zero;
				}
			}
		}
		/// <summary>
		/// Finds the button owning the sticker and queues a yes/no popup. On yes, the sticker
		/// returns to that button's holder at zero with its icon showing, and its saved data is
		/// removed.
		/// </summary>
		private void OnStickerDoubleClick(StickerController stickerController)
		{
			foreach(PuzzleButtonView button in m_puzzleButtons)
			{
				if(button.m_sticker == stickerController)
				{
					var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView; 
					popup.SetLocalisedHeaderText("ReturnStickerHeader");
					popup.SetLocalisedBodyText("ReturnStickerBody");

					popup.OnPopupDecided += (confirmed) => 
					{
						if (confirmed)
						{

							stickerController.m_stickerView.transform.SetParent(button.m_stickerHolderTransform, false);
							stickerController.m_onBackground = false;

							stickerController.SetStickerPosition(Vector2.zero);

							stickerController.m_stickerView.m_icon.gameObject.SetActive(true);
							stickerController.m_stickerView.m_image.gameObject.SetActive(false);
							stickerController.OnDoubleClick -= OnStickerDoubleClick;

							// Mini puzzle
							m_puzzleButtons[m_stickers.IndexOf(stickerController)].m_stickerSilhouetteImage.gameObject.SafeSetActive(false);

							m_themeUserData.RemoveSticker(stickerController.m_name);		// remove sticker data
							m_themeUserData.Save();
						}
					};
					// Stops after the first owning button, so only one popup is queued.
					break;
				}
			}
		}

		private void OnPuzzleSelected(PuzzleButtonView btnView)
		{
			// Saved progress for this puzzle is read before the unlock check, so it can be reset
			// on replay.
			PuzzleProgressData data = new PuzzleProgressData(btnView.m_puzzleData.m_id);

            bool unlocked = true;
            if (!m_gameProgressService.IsThemeUnlocked(m_themeData.m_themeName) && !m_gameProgressService.PuzzleUnlocked(m_themeData.m_themeName, int.Parse(btnView.m_puzzleData.m_index) - 1))
            {
                unlocked = false;
            }

			//First 2 in hall are unlocked
			if (m_themeData.m_themeName == "hall" && int.Parse(btnView.m_puzzleData.m_index) - 1 <= 2)
			{
				unlocked = true;
			}

			if (int.Parse(btnView.m_puzzleData.m_index) - 1 == 0)
			{
				unlocked = true;
			}

			// Locked puzzles open the unlock view with the zero-based index that OnPuzzleUnlocked
			// later receives.
			if (!unlocked)
            {
                m_themeView.m_unlockPuzzleView.Show(int.Parse(btnView.m_puzzleData.m_index) - 1);
            }
			else
			{
				//Start Puzzle
				if(data.m_complete)
				{
					// A completed puzzle has its progress reset before it is played again.
					data.Reset();
				}

				m_audioService.PlaySFX(AudioIdentifiers.k_enterMenu);

				m_selectedPuzzleButton = btnView;

				// Assuming same ordering as puzzle
				m_selectedStickerIndex = int.Parse(btnView.m_puzzleData.m_index) - 1;

				// Subscribes to the static puzzle events and passes this puzzle and theme through
				// PuzzleLocalDirector statics, which the next scene reads after the switch.
				PuzzleLocalDirector.OnPuzzleComplete += OnPuzzleComplete;
				PuzzleLocalDirector.OnPuzzleExit += OnPuzzleExit;

				PuzzleLocalDirector.s_puzzleData = btnView.m_puzzleData;
				PuzzleLocalDirector.s_themeData = m_themeData;
				PuzzleLocalDirector.s_selectedPuzzleIndex = m_selectedStickerIndex;

				m_sceneService.SwitchToScene(SceneIdentifiers.k_linkPix);

				if(GameSettings.Instance().AdsEnabled)
				{
					var adService = GlobalDirector.Service<AdService>();
					adService.ShowBanner();
				}
			}
		}

		private void OnPuzzleComplete()
		{
		}

		private void OnPuzzleExit()
		{
		}

		//===================

		private const string k_screenshotFilePath = "TelmeLorScreenshot.png";
		private const string k_SnapEffectPrefab = "Prefabs/StickerSnapEffect";
		private const string k_puzzleButtonPrefab = "Prefabs/PuzzleButton";

		LocalisationService m_localisationService;

		/// <summary>
		/// Snap distance in the sticker's local position units, used by OnStickerEndMoving.
		/// </summary>
		private const float	k_stickerDistanceThreshold = 50.0f;

		private Coroutine m_coroutine;

		private StickerFactory m_stickerFactory;

		private ThemeView							m_themeView;
		private ThemeData							m_themeData;
		private FSM<ControllerFSM>					m_fsm;
		private PuzzleDataLoader					m_puzzleDataLoader;
		private GameProgressService					m_gameProgressService;
		private PuzzleButtonView					m_selectedPuzzleButton;
		private ThemeUserData						m_themeUserData;
		private PopupService						m_popupService;



		/// <summary>
		/// Parallel to m_puzzleButtons; entry i of each belongs to the same puzzle.
		/// </summary>
		private List<StickerController>				m_stickers = new List<StickerController>();
		/// <summary>
		/// Stays -1 until a puzzle is started.
		/// </summary>
		private int									m_selectedStickerIndex = -1;
		private List<PuzzleButtonView>				m_puzzleButtons = new List<PuzzleButtonView>();
        //================================================================================

		private sealed class ControllerFSM : FSMData
		{
			public enum State 
			{
				Initialising,
				Idling,
			}

			public enum Action 
			{
				Idle,
			}

			public ControllerFSM()
			{
				// The only transition: Idle moves Initialising to Idling.
				AddTransitionInfo(Action.Idle, State.Initialising, State.Idling);
			}
		}
	}
}
