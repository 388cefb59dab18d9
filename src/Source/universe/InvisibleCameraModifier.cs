/*
 * An invisible level object that, when the player enters it, blends camera, ambient light, fog and
 * depth-of-field settings toward its own values. Initialize creates its InteractionObject and
 * hooks a player-contact handler. Each Enter spends a ticket and calls ApplyValues, which starts
 * one World.BlendValues blend per setting whose period is not negative. Snapshot stores the ticket
 * count, and Reset restores it, refreshes the interaction bounds and re-enables the interaction.
 * Initialize must run before Reset, Activate or Deactivate, since they dereference Interaction.
 */
using System;
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;


namespace Game
{
	[CreatorBrowsable]
	public class InvisibleCameraModifier : InvisibleGameObject, IInteractableObject
	{
		#region SnapshotData
		/// <summary>
		/// Holds the ticket count taken by Snapshot so that Reset can put it back.
		/// </summary>
		private struct SnapshotData {
			public int Tickets;

		}
		private SnapshotData _snapshotData;
		#endregion

		#region Interaction

		/// <summary>
		/// Created in Initialize, so it is null until then; it is hidden from the editor and not
		/// serialized.
		/// </summary>
		[Browsable(false)]
		[ContentSerializerIgnore]
		public InteractionObject Interaction {
			get;
			private set;
		}

		#endregion

		#region Tickets

		/// <summary>
		/// Any negative value means unlimited. A positive count drops by one per Enter, and the
		/// object terminates when it reaches zero.
		/// </summary>
		[Description("Sets how often the GameObject can be used. -1 indicates 'unlimited usage'.")]
		[ContentSerializer(Optional = true)]
		public int Tickets {
			get;
			set;
		}

		#endregion

		#region IgnoredByCheckpoint

		/// <summary>
		/// When set, reaching zero tickets also asks World.CheckpointedHandler to ignore this
		/// object.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Sets whether this GameObject gets ignored by Checkpoints.")]
		public bool IgnoredByCheckpoint {
			get;
			set;
		}

		#endregion

		#region Camera

		#region CameraOffset

		[ContentSerializer(Optional = true)]
		[Category("Camera")]
		[Description("Horizontal and vertical camera offset in Pixels.")]
			public Vector2 CameraOffset {
				get;
				set;
			}

		#endregion

		#region CameraOffsetPeriod

		/// <summary>
		/// Any negative period skips the setting, and 0 still starts a blend because ApplyValues
		/// tests for &gt;= 0.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Category("Camera")]
		[Description("Controls how fast CameraOffset changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		public float CameraOffsetPeriod {
			get;
			set;
		}

		#endregion

		#region CameraZoom

		[Description("Camera zoom. 1 = No zoom, 2 = 200% zoom, 0.5 = 50% zoom.")]
		[ContentSerializer(Optional = true)]
		[Category("Camera")]
		public float CameraZoom {
			get;
			set;
		}

		#endregion

		#region CameraZoomPeriod

		[Category("Camera")]
		[Description("Controls how fast CameraZoom changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[ContentSerializer(Optional = true)]
		public float CameraZoomPeriod {
			get;
			set;
		}
		#endregion

		#endregion

		#region Lighting
		#region AmbientLightColor

		[Description("Sets the ambient light color.")]
		[Category("Lighting")]
		[Editor(typeof(Vector3ColorUITypeEditor), typeof(UITypeEditor))]
		[ContentSerializer(Optional = true)]
		public Vector3 AmbientLightColor { get; set; }

		#endregion

		#region AmbientLightColorPeriod

		[ContentSerializer(Optional = true)]
		[Description("Controls how fast AmbientLightColor changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[Category("Lighting")]
		public float AmbientLightColorPeriod { get; set; }
		#endregion

		#endregion

		#region Fog
		#region FogEnabled

		[Description("Sets whether fog is enabled.")]
		[ContentSerializer(Optional = true)]
		[Category("Fog")]
		public bool FogEnabled { get; set; }
		#endregion

		#region FogEnabledPeriod

		[Category("Fog")]
		[Description("Controls how fast FogEnabled changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[ContentSerializer(Optional = true)]
		public float FogEnabledPeriod { get; set; }
		#endregion

		#region FogColor

		[ContentSerializer(Optional = true)]
		[Category("Fog")]
		[Editor(typeof(Vector3ColorUITypeEditor), typeof(UITypeEditor))]
		[Description("Sets the fog color.")]
		public Vector3 FogColor { get; set; }
		#endregion

		#region FogColorPeriod

		[ContentSerializer(Optional = true)]
		[Category("Fog")]
		[Description("Controls how fast FogColor changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		public float FogColorPeriod { get; set; }
		#endregion

		#region FogNear

		[Category("Fog")]
		[Description("Sets where fog starts in depth.")]
		[ContentSerializer(Optional = true)]
		public float FogNear { get; set; }
		#endregion

		#region FogNearPeriod

		[Description("Controls how fast FogNear changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[Category("Fog")]
		[ContentSerializer(Optional = true)]
		public float FogNearPeriod { get; set; }
		#endregion

		#region FogFar

		[Category("Fog")]
		[Description("Sets where fog ends in depth.")]
		[ContentSerializer(Optional = true)]
		public float FogFar { get; set; }
		#endregion

		#region FogFarPeriod
		[Description("Controls how fast FogFar changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[ContentSerializer(Optional = true)]
		[Category("Fog")]
		public float FogFarPeriod { get; set; }
		#endregion

		#endregion

		#region DoF

		#region DoFEnabled

		[Description("Sets whether depth of fields is enabled.")]
		[ContentSerializer(Optional = true)]
		[Category("DoF")]
		public bool DoFEnabled { get; set; }
		#endregion

		#region DoFEnabledPeriod

		[Category("DoF")]
		[Description("Controls how fast DoFEnabled changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[ContentSerializer(Optional = true)]
		public float DoFEnabledPeriod { get; set; }
		#endregion

		#region DoFNearDepthOffset

		/// <summary>
		/// Defaults to 0.5 and is blended like the other DoF settings when DoFNearDepthOffsetPeriod
		/// is not negative.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Category("DoF")]
		public float DoFNearDepthOffset { get; set; }
		#endregion

		#region DoFNearDepthOffsetPeriod

		[ContentSerializer(Optional = true)]
		[Description("Controls how fast DoFNearDepthOffset changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		[Category("DoF")]
		public float DoFNearDepthOffsetPeriod { get; set; }
		#endregion

		#region DoFNearBlurIntensity

		[Category("DoF")]
		[Description("Sets the blur intensity for pixels in the foreground.")]
		[ContentSerializer(Optional = true)]
		public float DoFNearBlurIntensity { get; set; }
		#endregion

		#region DoFNearBlurIntensityPeriod

		[Category("DoF")]
		[ContentSerializer(Optional = true)]
		[Description("Controls how fast DoFNearBlurIntensity changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		public float DoFNearBlurIntensityPeriod { get; set; }
		#endregion

		#region DoFFarDepthOffset

		/// <summary>
		/// Defaults to 1.0 and is blended when DoFFarDepthOffsetPeriod is not negative.
		/// </summary>
		[Category("DoF")]
		[ContentSerializer(Optional = true)]
		public float DoFFarDepthOffset { get; set; }
		#endregion

		#region DoFFarDepthOffsetPeriod

		[Category("DoF")]
		[ContentSerializer(Optional = true)]
		[Description("Controls how fast DoFFarDepthOffset changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		public float DoFFarDepthOffsetPeriod { get; set; }
		#endregion

		#region DoFFarBlurIntensity
		[Description("Sets the blur intensity for pixels in the background.")]
		[ContentSerializer(Optional = true)]
		[Category("DoF")]
		public float DoFFarBlurIntensity { get; set; }
		#endregion

		#region DoFFarBlurIntensityPeriod

		[Category("DoF")]
		[ContentSerializer(Optional = true)]
		[Description("Controls how fast DoFFarBlurIntensity changes. Period is specified in milliseconds, -1 indicates to ignore this property.")]
		public float DoFFarBlurIntensityPeriod { get; set; }
		#endregion

		#endregion



		#region Construction

		/// <summary>
		/// Every period starts at -1, so a freshly placed modifier spends tickets on contact but
		/// blends nothing until a period is set to zero or more. Tickets of -1 makes it unlimited.
		/// </summary>
		public InvisibleCameraModifier ()
		{
			EditorCaption = "Modifier";			
			Tickets = -1;
			CameraOffset = Vector2.Zero;
			CameraOffsetPeriod = -1.0f;
			CameraZoom = 1.0f;
			CameraZoomPeriod = -1.0f;
			AmbientLightColor = Vector3.One;
			AmbientLightColorPeriod = -1.0f;
			FogEnabled = true;
			FogEnabledPeriod = -1.0f;
			FogColor = Vector3.One;
			FogColorPeriod = -1.0f;
			// By default fog spans 0.5 to 1.5 in depth, and both blur intensities start at 0.
			FogNear = 0.5f;
			FogNearPeriod = -1.0f;
			FogFar = 1.5f;
			FogFarPeriod = -1.0f;
			DoFEnabled = true;
			DoFEnabledPeriod = -1.0f;
			DoFNearDepthOffset = 0.5f;
			DoFNearDepthOffsetPeriod = -1.0f;
			DoFNearBlurIntensity = 0.0f;
			DoFNearBlurIntensityPeriod = -1.0f;
			DoFFarDepthOffset = 1.0f;
			DoFFarDepthOffsetPeriod = -1.0f;
			DoFFarBlurIntensity = 0.0f;
			DoFFarBlurIntensityPeriod = -1.0f;

		}

		/// <summary>
		/// Creates the interaction against World.Map.Interaction and registers a player-contact
		/// handler on it. Bounds are not set here; UpdateRectangles sets them.
		/// </summary>
		public override void Initialize ()
		{
			base.Initialize ();

			Interaction = new InteractionObject(this, World.Map.Interaction);
			new PlayerContactInteractionProperty(Interaction,
			                                     DispatchPlayerContectInteraction);
		}


		#endregion

		#region GameComponent

		#region State

		/// <summary>
		/// Restores Tickets from the last Snapshot, recomputes the interaction bounds and
		/// re-enables the interaction, undoing a Deactivate. If no Snapshot has run, _snapshotData
		/// is default, so Tickets becomes 0.
		/// </summary>
		public override void Reset ()
		{
			base.Reset ();

			Tickets = _snapshotData.Tickets;

			UpdateRectangles();
			Interaction.Enabled = true;
		}

		/// <summary>
		/// Records the current ticket count. Copy also seeds the copy's snapshot, so a copy resets
		/// to the source's count.
		/// </summary>
		public override void Snapshot ()
		{
			base.Snapshot ();

			_snapshotData.Tickets = Tickets;
		}

		#endregion

		#region Activate/Deactivate

		public override void Activate ()
		{
			base.Activate ();

			Interaction.Enabled = true;
		}

		/// <summary>
		/// Toggles only whether the interaction takes part; settings and tickets are untouched.
		/// </summary>
		public override void Deactivate ()
		{
			base.Deactivate ();

			Interaction.Enabled = false;
		}

		#endregion
		#endregion


		#region Editor
		/// <summary>
		/// Keeps the bounds following the object while it is moved in the editor.
		/// </summary>
		public override void Editor_Update (GameTime gameTime)
		{
			base.Editor_Update (gameTime);
			
			UpdateRectangles();
		}

		/// <summary>
		/// HitBox is relative to the object, so it is shifted by Position to give world bounds. For
		/// example, a 64x64 HitBox at (0,0) with Position (100,50) yields bounds at (100,50).
		/// </summary>
		private void UpdateRectangles()
		{
			RectangleF rect;

			rect = HitBox;
			rect.Offset(Position);
			Interaction.Bounds = rect;
		}

		/// <summary>
		/// Applies the blends straight away in the editor, without spending a ticket or checking
		/// for termination.
		/// </summary>
		public override void Editor_Execute ()
		{
			base.Editor_Execute ();
			
			ApplyValues ();
		}

		#endregion


		#region PlayerContact

		/// <summary>
		/// Only Enter counts; Contact and Leave are ignored. A ticket is spent when usage is
		/// unlimited (negative) or some remain (positive): 2 goes to 1, 1 goes to 0 and then
		/// terminates, and -1 goes to -2 and stays unlimited.
		/// </summary>
		private void DispatchPlayerContectInteraction (InteractionObject sender
		                                               , PlayerContactInteractionProperty.Context context)
		{
			if (context.Action == PlayerContactInteractionProperty.Action.Enter) {
				bool usage = Tickets < 0;
				bool ticket = Tickets > 0;
				
				if (usage || ticket) {
					Tickets -= 1;
					ApplyValues ();			
				}

				// No more tickets left -> Terminate
				if (Tickets == 0)
				{
					// Runs even when no ticket was spent, so an Enter with Tickets already 0
					// terminates again without applying values.
					Terminated = true;
					
					if (IgnoredByCheckpoint)
					{
						// Requested only for objects flagged IgnoredByCheckpoint, on the Enter
						// that empties the tickets.
						World.CheckpointedHandler.Ignore(this);
					}
				}
			}
		}

		#endregion


		#region Private
		/// <summary>
		/// For each setting with a non-negative period, starts a blend named after that setting,
		/// from the current camera or Painter value to this object's target, over that many
		/// milliseconds. For example, CameraZoom 2 with CameraZoomPeriod 500 blends
		/// World.Camera.Zoom to 2 over 500 ms, while a period of -1 leaves the setting alone.
		/// </summary>
		private void ApplyValues()
		{
			if (CameraOffsetPeriod >= 0.0f)
			{
				// Keys are fixed strings per setting, so two modifiers touching the same setting
				// start blends under the same name.
				World.BlendValues.Start("CameraOffset",
				                      World.Camera.Offset,
				                      CameraOffset,
				                      CameraOffsetPeriod);
			}

			if (CameraZoomPeriod >= 0.0f)
			{
				World.BlendValues.Start("CameraZoom",
				                      World.Camera.Zoom,
				                      CameraZoom,
				                      CameraZoomPeriod);
			}

			if (AmbientLightColorPeriod >= 0.0f)
			{
				World.BlendValues.Start("AmbientLightColor",
				                      Painter.AmbientLightColor,
				                      AmbientLightColor,
				                      AmbientLightColorPeriod);
			}
			
			if (FogEnabledPeriod >= 0.0f)
			{
				// The bool target is sent as 1 or 0.
				World.BlendValues.Start("FogEnabled",
				                      Painter.Fog.Enabled,
				                      FogEnabled ? 1.0f : 0.0f,
				                      FogEnabledPeriod);			}

			if (FogColorPeriod >= 0.0f)
			{
				// The current fog colour is read through ToVector3, so the start and the target
				// are both Vector3.
				World.BlendValues.Start("FogColor",
				                      Painter.Fog.Color.ToVector3(),
				                      FogColor,
				                      FogColorPeriod);
			}

			if (FogNearPeriod >= 0.0f)
			{
				World.BlendValues.Start("FogNear",
				                      Painter.Fog.Near,
				                      FogNear,
				                      FogNearPeriod);
			}

			if (FogFarPeriod >= 0.0f)
			{
				World.BlendValues.Start("FogFar",
				                      Painter.Fog.Far,
				                      FogFar,
				                      FogFarPeriod);
			}

			if (DoFEnabledPeriod >= 0.0f)
			{
				World.BlendValues.Start("DoFEnabled",
				                      Painter.DoF.Enabled,
				                      DoFEnabled,
				                      DoFEnabledPeriod);
			}

			if (DoFNearBlurIntensityPeriod >= 0.0f)
			{
				World.BlendValues.Start("DoFNearBlurIntensity",
				                      Painter.DoF.NearBlurIntensity,
				                      DoFNearBlurIntensity,
				                      DoFNearBlurIntensityPeriod);
			}

			if (DoFNearDepthOffsetPeriod >= 0.0f)
			{
				World.BlendValues.Start("DoFNearDepthOffset",
				                      Painter.DoF.NearDepthOffset,
				                      DoFNearDepthOffset,
				                      DoFNearDepthOffsetPeriod);
			}

			if (DoFFarBlurIntensityPeriod >= 0.0f)
			{
				World.BlendValues.Start("DoFFarBlurIntensity",
				                      Painter.DoF.FarBlurIntensity,
				                      DoFFarBlurIntensity,
				                      DoFFarBlurIntensityPeriod);
			}

			if (DoFFarDepthOffsetPeriod >= 0.0f)
			{
				World.BlendValues.Start("DoFFarDepthOffset",
				                      Painter.DoF.FarDepthOffset,
				                      DoFFarDepthOffset,
				                      DoFFarDepthOffsetPeriod);
			}


		}


		#endregion

		#region Copy
		/// <summary>
		/// Copies every setting and the ticket count, and seeds the copy's snapshot too, so Reset
		/// on the copy restores the same tickets. Interaction is not copied. If dest is not an
		/// InvisibleCameraModifier, only base.Copy runs.
		/// </summary>
		public override void Copy (GameObject dest)
		{
			base.Copy (dest);
			
			InvisibleCameraModifier copy = dest as InvisibleCameraModifier;
			if (copy != null)
			{
				copy._snapshotData.Tickets = Tickets;
				copy.Tickets = Tickets;
				copy.IgnoredByCheckpoint = IgnoredByCheckpoint;
				copy.CameraOffset = CameraOffset;
				copy.CameraOffsetPeriod = CameraOffsetPeriod;
				copy.CameraZoom = CameraZoom;
				copy.CameraZoomPeriod = CameraZoomPeriod;
				copy.AmbientLightColor = AmbientLightColor;
				copy.AmbientLightColorPeriod = AmbientLightColorPeriod;
				copy.FogEnabled = FogEnabled;
				copy.FogEnabledPeriod = FogEnabledPeriod;
				copy.FogColor = FogColor;
				copy.FogColorPeriod = FogColorPeriod;
				copy.FogNear = FogNear;
				copy.FogNearPeriod = FogNearPeriod;
				copy.FogFar = FogFar;
				copy.FogFarPeriod = FogFarPeriod;
				copy.DoFEnabled = DoFEnabled;
				copy.DoFEnabledPeriod = DoFEnabledPeriod;
				copy.DoFNearBlurIntensity = DoFNearBlurIntensity;
				copy.DoFNearBlurIntensityPeriod = DoFNearBlurIntensityPeriod;
				copy.DoFNearDepthOffset = DoFNearDepthOffset;
				copy.DoFNearDepthOffsetPeriod = DoFNearDepthOffsetPeriod;
				copy.DoFFarBlurIntensity = DoFFarBlurIntensity;
				copy.DoFFarBlurIntensityPeriod = DoFFarBlurIntensityPeriod;
				copy.DoFFarDepthOffset = DoFFarDepthOffset;
				copy.DoFFarDepthOffsetPeriod = DoFFarDepthOffsetPeriod;
			}
		}
		#endregion
	}
}
