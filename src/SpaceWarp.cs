using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;

namespace Game
{
	[CreatorBrowsable]
	public class SpaceWarp : InvisibleGameObject, IInteractableObject, ITriggerableObject
	{
		/// <summary>
		/// <see cref="TargetModeEnum"/>
		/// </summary>
		public enum TargetModeEnum
		{
			/// <summary>
			/// Specifies to load the next level after the Trail entry
			/// </summary>
			Next,
			/// <summary>
			/// Specifies to load back to the main menu or next level, dependening on the current type of session.
			/// </summary>
			Menu,
			/// <summary>
			/// Specifies a custom name of the level to load.
			/// </summary>
			Custom
		}

		private SpaceWarpInteractionProperty _interactionProperty;

		[ContentSerializerIgnore]
		[Browsable(false)]
		public InteractionObject Interaction
		{
			get;
			private set;
		}

		[ContentSerializerIgnore]
		[Browsable(false)]
		public TriggerAction SupportedTriggerActions
		{
			get
			{
				// A new adapter is created on every access.
				var x = new TriggerableGameObjectAdapter(this);
				return (x.SupportedTriggerActions);
			}
		}

		/// <summary>
		/// Sets how to switch to the next level.
		/// 
		/// TargetMode=Next loads the next level always.
		/// When no further level is available, it loads the main menu.
		/// 
		/// TargetMode=Menu loads the main menu.
		/// 
		/// TargetMode=Custom uses the name specified by TargetName.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Sets how to switch to the next level.\n\nTargetMode=Next loads the next level always. When no further level is available, it loads the main menu.\n\nTargetMode=Menu loads the main menu.\n\nTargetMode=Custom uses the name specified by TargetName.")]
		public TargetModeEnum TargetMode
		{
			get;
			set;
		}

		/// <summary>
		/// Assetname of target world.
		/// 
		/// One of the entries in Content/Levels/... without file extension. Only works with TargetMode=Custom.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Assetname of target world. One of the entries in Content/Levels/... without file extension. Only works with TargetMode=Custom.")]
		public string TargetName
		{
			get;
			set;
		}

		/// <summary>
		/// Specifies that the Player must press the 'warp button' to initiate the space warp.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Specifies that the Player must press the 'warp button' to initiate the space warp.")]
		public bool RequiresButtonPress
		{
			get;
			set;
		}

		public SpaceWarp()
		{
			EditorCaption = "Space Warp";
			// The default hit box is 96 by 192, relative to Position.
			HitBox = new RectangleF(0.0f, 0.0f, 96.0f, 192.0f);
			TargetMode = TargetModeEnum.Next;
		}

		public override void Initialize()
		{
			base.Initialize();
			Interaction = new InteractionObject(this, World.Map.Interaction);
			// Reset, Activate and Deactivate use Interaction, so Initialize must run first.
			_interactionProperty = new SpaceWarpInteractionProperty(Interaction, DispatchSpaceWarpInteraction);
		}

		public override void Reset()
		{
			base.Reset();
			// This is paired with the Deactivate in DispatchSpaceWarpInteraction.
			_interactionProperty.Activate();

			// Refreshed so the bounds follow a Position restored by the base Reset.
			UpdateRectangles();
			Interaction.Enabled = true;
		}

		public override void Activate()
		{
			base.Activate();
			Interaction.Enabled = true;
		}

		public override void Deactivate()
		{
			base.Deactivate();
			Interaction.Enabled = false;
		}

		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			SpaceWarp tar = dest as SpaceWarp;

			if (tar != null)
			{
				tar.TargetMode = TargetMode;
				tar.TargetName = TargetName;
				tar.RequiresButtonPress = RequiresButtonPress;
			}
		}

		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			UpdateRectangles();
		}

		/// <summary>
		/// Sets name to next level or to empty string, when no further level is available.
		/// Returns true if there is another available level. Return false when there is no next one.
		/// </summary>
		public static bool GetNextLevel(Microsoft.Xna.Framework.Game game, out HashString name)
		{
			name = HashString.Empty;
			IGameStatisticService stats = (IGameStatisticService)game.Services.GetService(typeof(IGameStatisticService));
			IGameWorldInfoService worldInfoService = (IGameWorldInfoService)game.Services.GetService(typeof(IGameWorldInfoService));

			if (worldInfoService != null && stats != null)
			{
				// LevelNr is a zero-based index into the collection. With 5 levels, LevelNr 3
				// returns index 4 and LevelNr 4 returns "menu".
				if (stats.GameStatistic.WorldInfo.LevelNr + 1 < worldInfoService.GameWorldInfoCollection.Count)
				{
					name = worldInfoService.GameWorldInfoCollection[stats.GameStatistic.WorldInfo.LevelNr + 1].UID;
				}
				else
				{
					name = "menu";
				}
			}

			// With both services present the result is always true, because "menu" is non-empty.
			// It is false only when a service is missing.
			return HashString.IsNullOrEmpty(name) == false;
		}

		private void DispatchSpaceWarpInteraction(InteractionObject sender, SpaceWarpInteractionProperty.Context context)
		{
			// The -NoExit command-line flag turns every warp off.
			if (Commandline.GetBool("-NoExit", false))
			{
				return;
			}
			if (RequiresButtonPress && !context.IsWarpButtonPressed)
			{
				return;
			}

			// The interaction property is deactivated first, before any target is chosen, and is
			// activated again in Reset.
			_interactionProperty.Deactivate();
			Singleton<MusicPlayer>.Instance.Stop();

			// Custom uses TargetName as is. Next falls back to TargetName when GetNextLevel
			// returns false.
			HashString target = TargetName;

			switch (TargetMode)
			{
				case TargetModeEnum.Next:
					HashString next;
					if (GetNextLevel(Game, out next))
					{
						target = next;
					}
					break;

				case TargetModeEnum.Menu:
					target = "menu";
					break;

				case TargetModeEnum.Custom:
				// Use value specified by TargetName
				break;
			}


			// The ghost and statistic services are optional and skipped when absent.
			IGhostService ghost = Game.Services.GetService(typeof(IGhostService)) as IGhostService;
			if (ghost != null)
			{
				ghost.GhostRecorder.Stop();
			}

			IGameStatisticService gameStats = (IGameStatisticService)Game.Services.GetService(typeof(IGameStatisticService));
			if (gameStats != null)
			{
				gameStats.GameStatistic.Complete();
			}

			// This service is not null-checked, so it must be registered. The target is passed on
			// to the "complete" state.
			IIngameStateService ingv = (IIngameStateService)Game.Services.GetService(typeof(IIngameStateService));
			ingv.Switch("complete", target, null, GameStateTransitionPreset.CreateFastFadeIn(GraphicsDevice), GameStateTransitionPreset.CreateFastFadeOut(GraphicsDevice));
		}

		public bool OnTrigger(GameObject sender, TriggerEventArgs args)
		{
			var x = new TriggerableGameObjectAdapter(this);
			return (x.OnTrigger(sender, args));
		}

		private void UpdateRectangles()
		{
			RectangleF hitBox = HitBox;
			hitBox.Offset(Position);
			// Interaction bounds are HitBox in world space, refreshed on Reset and on every editor
			// update.
			Interaction.Bounds = hitBox;
		}
	}
}
