/*
 * Draws a lens-flare effect for a map object: ten flare sprites are placed along the line from the
 * object's screen position through the screen centre, then tinted, scaled and faded by an
 * occlusion query around the object. Update caches the transformed position and advances the
 * occlusion helper. Draw then issues the query at that cached position and paints each flare
 * additively in the overlay pass. The editor variants keep the same cache, size the editor bounds
 * from OcclusionSize and show the current alpha. Copy gives the destination its own flare
 * definitions.
 */
using System.Drawing.Design;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Components;
using Protein.Graphics;
using Protein.Text;
using Protein.Types;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;

namespace Game
{
	[CreatorBrowsable]
	public class LensFlareObject : GameObject
	{
		/// <summary>
		/// Settings for one flare sprite. FrameName picks the sprite from the world sprite sheet,
		/// and an empty name makes Draw skip that flare.
		/// </summary>
		public class FlareDef
		{
			[Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
			[Description("FrameName.")]
			public HashString FrameName { get; set; }

			[Description("The position value lies on a line between the GameObject position and the center of the screen. Zero places a flare directly over the top of the sun, one is exactly in the middle of the screen, fractional positions lie in between these two points, while negative values or positions greater than one will move the flares outward toward the edge of the screen.")]
			public float Position { get; set; }
			
			[Description("Scaling.")]
			public Vector2 Scale { get; set; }
			
			[Editor(typeof(Protein.CustomUITypeEditors.Vector3ColorUITypeEditor), typeof(UITypeEditor))]
			[Description("Color.")]
			public Vector3 Tint { get; set; }

			/// <summary>
			/// The default is a flare with no sprite, unit scale and white tint; Position is left
			/// at 0, which places it on the object.
			/// </summary>
			public FlareDef()
			{
				FrameName	= HashString.Empty;
				Scale		= Vector2.One;
				Tint		= Vector3.One;
			}
			
			/// <summary>
			/// Copy constructor used by Copy, so the destination gets its own FlareDef instead of
			/// sharing this one.
			/// </summary>
			public FlareDef(FlareDef flare)
			{
				Position	= flare.Position;
				Scale		= flare.Scale;
				Tint		= flare.Tint;
				FrameName	= flare.FrameName;
			}
			
			public FlareDef(float position, Vector2 scale, Vector3 tint, HashString frameName)
			{
				Position	= position;
				Scale 		= scale;
				Tint 		= tint;
				FrameName 	= frameName;
			}
			
			/// <summary>
			/// Every flare returns the same text, whatever its settings.
			/// </summary>
			public override string ToString()
			{
				string s = string.Format("Flare");
				return s;		
			}
		}


		/// <summary>
		/// Supplies the Alpha that all flares share. It gets the graphics device in Initialize and
		/// is advanced in Update before Draw issues the query.
		/// </summary>
		private OcclusionQueryHelper _occlusionQueryHelper;
		
		/// <summary>
		/// Captured in Update so that Draw, and the occlusion query inside it, use the same
		/// position within a frame.
		/// </summary>
		private Vector2 _transformedPositionCache;
		
		[ContentSerializer(Optional=true)]
		[Description("How big a rectangle should we examine when issuing our occlusion queries? Increasing this makes the flares fade out more gradually when the object goes behind scenery, while smaller query areas cause sudden on/off transitions.")]
		public Vector2 OcclusionSize { get; set; }

		/// <summary>
		/// Flare01 to Flare10 each map to one fixed slot of _flares, index 0 to 9, so the array
		/// must keep at least ten entries.
		/// </summary>
		[Description("The lensflare effect is made up from several individual flare graphics, which move across the screen depending on the position of the sun.")]
		[Browsable(true)]
		public FlareDef Flare01
		{
			get
			{
				return _flares[0];
			}
			set
			{
				_flares[0] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare02
		{
			get
			{
				return _flares[1];
			}
			set
			{
				_flares[1] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare03
		{
			get
			{
				return _flares[2];
			}
			set
			{
				_flares[2] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare04
		{
			get
			{
				return _flares[3];
			}
			set
			{
				_flares[3] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare05
		{
			get
			{
				return _flares[4];
			}
			set
			{
				_flares[4] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare06
		{
			get
			{
				return _flares[5];
			}
			set
			{
				_flares[5] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare07
		{
			get
			{
				return _flares[6];
			}
			set
			{
				_flares[6] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare08
		{
			get
			{
				return _flares[7];
			}
			set
			{
				_flares[7] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare09
		{
			get
			{
				return _flares[8];
			}
			set
			{
				_flares[8] = value;
			}
		}
		[Browsable(true)]
		public FlareDef Flare10
		{
			get
			{
				return _flares[9];
			}
			set
			{
				_flares[9] = value;
			}
		}
			
		/// <summary>
		/// The array length fixes how many flares Draw paints and Copy duplicates.
		/// </summary>
		private FlareDef[] _flares = new FlareDef[]
		{
			new FlareDef(-0.5f,new Vector2(1.05f),new Vector3(0.19569471f, 0.09784736f, 0.19569471f),"lensflare1"),
			new FlareDef(0.3f, new Vector2(0.6f), new Vector3(0.39138943f, 0.99804306f, 0.78277886f),"lensflare1"),
			new FlareDef(1.2f, new Vector2(1.5f), new Vector3(0.39138943f, 0.19569471f, 0.19569471f), "lensflare1"), 
			new FlareDef(1.5f, new Vector2(2.25f), new Vector3(0.19569471f, 0.39138943f, 0.19569471f), "lensflare1"), 
			new FlareDef(-0.3f, new Vector2(1.05f), new Vector3(0.78277886f, 0.19569471f, 0.19569471f), "lensflare2"), 
			new FlareDef(0.6f, new Vector2(1.3499999f), new Vector3(0.19569471f, 0.39138943f, 0.19569471f), "lensflare2"), 
			new FlareDef(0.7f, new Vector2(0.6f), new Vector3(0.19569471f, 0.78277886f, 0.78277886f), "lensflare2"), 
			new FlareDef(-0.7f, new Vector2(1.05f), new Vector3(0.19569471f, 0.39138943f, 0.09784736f), "lensflare3"), 
			new FlareDef(0f, new Vector2(0.90000004f), new Vector3(0.09784736f, 0.09784736f, 0.09784736f), "lensflare3"), 
			new FlareDef(2, new Vector2(2.1f), new Vector3(0.09784736f, 0.19569471f, 0.39138943f), "lensflare3")
		};
		
					
		public LensFlareObject() : base()
		{
			LayerDepth 		= 0.6f;
			// By default the query covers a 64 by 64 area centred on the object.
			OcclusionSize	= new Vector2(64,64);
			
			_occlusionQueryHelper = new OcclusionQueryHelper();
		}


		public override void Initialize()
		{
			base.Initialize();
			
			_occlusionQueryHelper.Initialize(Game.GraphicsDevice);
		}
		
		
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			
			_occlusionQueryHelper.Update(gameTime);
			
			_transformedPositionCache = TransformedPosition;
		}
		
		
		public override void Draw()
		{
			base.Draw();
			
			// The query rectangle is centred on the cached position at this object's depth; the
			// helper's Alpha, used below, comes from these queries.
			_occlusionQueryHelper.Draw(new Vector3(_transformedPositionCache.X,_transformedPositionCache.Y, Depth), OcclusionSize);
			
			Vector2 screencenter = Painter.ScreenSizeF*0.5f;
			// Moves the world position into screen space by subtracting the camera position and
			// adding half the screen size. Example: object at (100,0), camera at (0,0) and a
			// 1280x720 screen give (740,360).
			Vector2 objectcenter = _transformedPositionCache-World.Camera.TransformedPosition+Painter.ScreenSizeF*0.5f;

			// Vector from the object to the screen centre; in the example above it is (640,360) -
			// (740,360) = (-100,0).
			Vector2 distance = screencenter-objectcenter;
			
			for ( int a=0; a<_flares.Length; a++ )
			{
				FlareDef f = _flares[a];
				
				if ( HashString.IsNullOrEmpty(f.FrameName) )
					continue;
				
				SpriteAnimation s = World.SpriteSheet[f.FrameName];
				
				// Position 0 lands on the object and 1 on the screen centre. In the example,
				// Position 1.5 gives x = 740 + (-100)*1.5 = 590, past the centre.
				Vector2 pos = objectcenter+distance*f.Position;
				
				// Absolute mode draws at the computed screen position. Only the first frame of
				// each sprite is used, and every flare takes the same occlusion alpha, so they all
				// fade together.
				Painter.DrawSprite(PaintJobTransformMode.Absolute, s.Tex2D, s.Frames[0].TexFrame, pos, Depth, new Vector4(f.Tint, _occlusionQueryHelper.Alpha).ToColor(), 0, s.Frames[0].Pivot, f.Scale, SpriteEffects.None, PaintBlendMode.Additive, PaintDepthStencilMode.Back, PaintSamplerStateMode.LinearWrap, PaintPass.Overlay);
			}
		}



		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			
			_occlusionQueryHelper.Update(gameTime);
			
			_transformedPositionCache = TransformedPosition;
			
			// The editor bounds are the occlusion rectangle centred on the object, so selecting
			// the object covers the query area.
			EditorBounds = new RectangleF(_transformedPositionCache.X-OcclusionSize.X*0.5f,_transformedPositionCache.Y-OcclusionSize.Y*0.5f, OcclusionSize.X,OcclusionSize.Y);
		}
		
		
		public override void Editor_Draw()
		{
			base.Editor_Draw();
			
			// Same rectangle as EditorBounds: it is built around the origin, then moved to the
			// current transformed position.
			var r = new RectangleF(-OcclusionSize.X*0.5f,-OcclusionSize.Y*0.5f, OcclusionSize.X,OcclusionSize.Y);
			r.Offset(TransformedPosition);
			Painter.DrawRectangleOutline(PaintJobTransformMode.Relative, r, Depth, Color.White, PaintBlendMode.Alpha, PaintPass.EditorObjectHighlightOrRectangleSelect);
			
			Painter.DrawDebugString(
				PaintJobTransformMode.Relative,
				string.Format("{0} | Alpha={1}",GetType().Name,_occlusionQueryHelper.Alpha),
				EditorBounds.TopLeft+new Vector2(4,4),
				Depth, new Color(0,0,0,0.5f), Color.White, new Vector2(8,8), PaintPass.EditorObjectHighlightOrRectangleSelect);
		}
		


		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			
			LensFlareObject t = (LensFlareObject)dest;
			
			if ( t != null )
			{
				t.OcclusionSize 	= OcclusionSize;
				
				// Each slot gets a fresh FlareDef, so editing the copy leaves this object's flares
				// unchanged. The destination's array comes from the same ten-entry initializer.
				for ( int a=0; a<_flares.Length; a++ )
				{
					t._flares[a] = new FlareDef(_flares[a]);
				}
			}
		}
	}
}
