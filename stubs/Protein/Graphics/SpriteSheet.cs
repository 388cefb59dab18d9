// Stand-in for the Protein engine's sprite sheet: named animations of frames, read from a world's XML data.
// There is no art: each animation gets a flat placeholder texture in a colour derived from its name.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein.Graphics;

namespace Protein {
	/// <summary>The animations of a world, looked up by name.</summary>
	public class SpriteSheet {
		/// <summary>Size of the frame made up for an animation the sheet does not hold.</summary>
		public static readonly Point PlaceholderSize = new Point(64, 64);

		readonly Dictionary<string, SpriteAnimation> _byName = new Dictionary<string, SpriteAnimation>();
		int _indexed = -1;

		/// <summary>The animations (data member).</summary>
		public List<SpriteAnimation> Animations { get; set; } = new List<SpriteAnimation>();

		/// <summary>The animation of that name; one with a single placeholder frame when the sheet has none of that name,
		/// so every object stays visible; null for an empty name.</summary>
		public SpriteAnimation this[HashString name] {
			get {
				string key = HashString.IsNullOrEmpty(name) ? null : (string)name;
				if (key == null) return null;
				if (_indexed != Animations.Count) {
					foreach (SpriteAnimation a in Animations) _byName[(string)a.Name ?? ""] = a;
					_indexed = Animations.Count;
				}
				if (!_byName.TryGetValue(key, out SpriteAnimation anim)) {
					anim = new SpriteAnimation { Name = name };
					anim.Frames.Add(new SpriteFrame {
						TexFrame = new Rectangle(0, 0, PlaceholderSize.X, PlaceholderSize.Y),
						Pivot = new Vector2(PlaceholderSize.X, PlaceholderSize.Y) * 0.5f
					});
					_byName[key] = anim;
				}
				return anim;
			}
		}
	}
}

namespace Protein.Graphics {
	/// <summary>One frame: its rectangle in the texture, its pivot and duration, and its collision and interaction
	/// rectangles in frame pixels (empty = the whole frame).</summary>
	public class SpriteFrame {
		internal static readonly SpriteFrame Empty = new SpriteFrame();

		public Rectangle TexFrame { get; set; }
		public Vector2 Pivot { get; set; }
		/// <summary>Milliseconds the frame is shown.</summary>
		public float Duration { get; set; } = 100;
		public Rectangle CollisionRectangle { get; set; }
		public Rectangle InteractionRectangle { get; set; }

		internal Rectangle Whole => new Rectangle(0, 0, TexFrame.Width, TexFrame.Height);
	}

	/// <summary>A named sequence of frames with its texture.</summary>
	public class SpriteAnimation {
		Texture2D _texture;

		public HashString Name { get; set; }
		public List<SpriteFrame> Frames { get; set; } = new List<SpriteFrame>();

		/// <summary>The texture: a flat placeholder covering every frame, coloured by the animation's name
		/// (null before the Painter has a graphics device).</summary>
		[ContentSerializerIgnore]
		public Texture2D Tex2D {
			get {
				if (_texture == null && Painter.Device != null) {
					int w = 1, h = 1;
					foreach (SpriteFrame f in Frames) {
						w = Math.Max(w, f.TexFrame.Right);
						h = Math.Max(h, f.TexFrame.Bottom);
					}
					w = Math.Min(w, 2048);
					h = Math.Min(h, 2048);
					var data = new Color[w * h];
					Array.Fill(data, Painter.NameColor((string)Name));
					_texture = new Texture2D(Painter.Device, w, h);
					_texture.SetData(data);
				}
				return _texture;
			}
		}
	}

	/// <summary>A frame placed in the world: position, scale and angle.</summary>
	public class Sprite {
		public SpriteFrame Frame { get; set; }
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;
		public float Angle { get; set; }

		/// <summary>World bounds of a rectangle given in pixels of this sprite's frame.</summary>
		public RectangleF GetBounds(RectangleF r, AxisAlignedRotation rotation, SpriteFlipping flipping) {
			return GetBounds(Frame, r, Position, Scale, rotation, flipping);
		}

		/// <summary>World bounds of a rectangle given in pixels of a frame drawn at position (where its pivot lands) with
		/// scale; horizontal flipping mirrors the rectangle inside the frame, as the drawn image is mirrored.</summary>
		public static RectangleF GetBounds(SpriteFrame frame, RectangleF r, Vector2 position, Vector2 scale, AxisAlignedRotation rotation, SpriteFlipping flipping) {
			frame = frame ?? SpriteFrame.Empty;
			float x = flipping == SpriteFlipping.Horizontal ? frame.TexFrame.Width - (r.X + r.Width) : r.X;
			return new RectangleF(
				position.X + (x - frame.Pivot.X) * scale.X,
				position.Y + (r.Y - frame.Pivot.Y) * scale.Y,
				r.Width * scale.X,
				r.Height * scale.Y);
		}
	}

	/// <summary>Plays a SpriteAnimation: the current frame over time, by loop type.</summary>
	public class SpriteAnimatationController {
		static readonly Random _random = new Random();

		SpriteAnimation _animation;
		SpriteAnimationLoop _loop;
		int _index, _step;
		float _time;

		List<SpriteFrame> Frames => _animation?.Frames;
		int Count => Frames?.Count ?? 0;

		public SpriteFrame Frame => Count > 0 ? Frames[_index] : SpriteFrame.Empty;
		public SpriteFrame First => Count > 0 ? Frames[0] : SpriteFrame.Empty;
		public Texture2D Texture => _animation?.Tex2D;
		/// <summary>True when a loop that ends (all but Repeat/Circular/Endless) has played out.</summary>
		public bool Completed { get; private set; }
		public Rectangle CollisionRectangle => Frame.CollisionRectangle.IsEmpty ? Frame.Whole : Frame.CollisionRectangle;
		public Rectangle InteractionRectangle => Frame.InteractionRectangle.IsEmpty ? Frame.Whole : Frame.InteractionRectangle;

		public void Play(SpriteAnimation a, SpriteAnimationLoop loop) {
			Play(a, loop, 0);
		}

		/// <summary>Plays from frame startFrame (-1: a random frame).</summary>
		public void Play(SpriteAnimation a, SpriteAnimationLoop loop, int startFrame) {
			_animation = a;
			_loop = loop;
			_time = 0;
			Completed = loop == SpriteAnimationLoop.Idle;
			_step = loop == SpriteAnimationLoop.Reverse ? -1 : 1;
			int n = Count;
			if (n == 0) _index = 0;
			else if (startFrame < 0) _index = _random.Next(n);
			else if (loop == SpriteAnimationLoop.Reverse && startFrame == 0) _index = n - 1;
			else _index = Math.Min(startFrame, n - 1);
		}

		public void Update(GameTime gt) {
			if (Completed || Count == 0) return;
			_time += (float)gt.ElapsedGameTime.TotalMilliseconds;
			float duration;
			while (!Completed && _time >= (duration = Math.Max(1, Frame.Duration))) {
				_time -= duration;
				Advance();
			}
		}

		void Advance() {
			int next = _index + _step;
			switch (_loop) {
				case SpriteAnimationLoop.Repeat:
				case SpriteAnimationLoop.Circular:
				case SpriteAnimationLoop.Endless:
					_index = next % Count;
					return;
				case SpriteAnimationLoop.Rewind:
					if (next >= Count) { _step = -1; next = _index - 1; }
					break;
			}
			if (next < 0 || next >= Count) Completed = true;
			else _index = next;
		}
	}
}
