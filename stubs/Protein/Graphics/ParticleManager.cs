// Stand-in for the Protein engine's ParticleManager (World.Particles): there are no particle definitions or art, so an
// effect is a burst of small squares in the colour of its name that fly apart, fall and fade.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {
	/// <summary>The particle effects of a world; the world updates and draws it.</summary>
	public class ParticleManager {
		const int PerBurst = 12;
		const float Life = 0.7f, Gravity = 600;

		struct Particle {
			public string Effect;
			public Vector2 Position, Velocity;
			public float Age, Depth;
		}

		readonly HashSet<string> _loaded = new HashSet<string>();
		readonly List<Particle> _particles = new List<Particle>();
		readonly Random _random = new Random();

		/// <summary>The pass the particles are drawn in (the level's front pass unless set).</summary>
		public PaintPass PassOverwrite { get; set; } = PaintPass.WorldInFrontFrame;

		/// <summary>Particles alive.</summary>
		public int ActiveCount => _particles.Count;

		/// <summary>Makes an effect known (triggering also does).</summary>
		public void Load(HashString name) {
			_loaded.Add((string)name);
		}

		/// <summary>Starts a burst of the effect at a world position (Z = depth).</summary>
		public void Trigger(HashString name, Vector3 position) {
			string effect = (string)name;
			if (string.IsNullOrEmpty(effect)) return;
			_loaded.Add(effect);
			for (int i = 0; i < PerBurst; i++) {
				double angle = _random.NextDouble() * Math.PI * 2;
				float speed = 100 + (float)_random.NextDouble() * 150;
				_particles.Add(new Particle {
					Effect = effect,
					Position = new Vector2(position.X, position.Y),
					Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle) - 1) * speed,
					Depth = position.Z
				});
			}
		}

		/// <summary>Removes the live particles of an effect.</summary>
		public void Terminate(HashString name) {
			string effect = (string)name;
			_particles.RemoveAll(p => p.Effect == effect);
		}

		/// <summary>Removes every particle.</summary>
		public void Clear() {
			_particles.Clear();
		}

		public void Update(GameTime gameTime) {
			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
			for (int i = _particles.Count - 1; i >= 0; i--) {
				Particle p = _particles[i];
				p.Age += dt;
				p.Velocity.Y += Gravity * dt;
				p.Position += p.Velocity * dt;
				if (p.Age >= Life) _particles.RemoveAt(i);
				else _particles[i] = p;
			}
		}

		public void Draw() {
			foreach (Particle p in _particles) {
				Color c = Painter.NameColor(p.Effect);
				c.A = (byte)(255 * (1 - p.Age / Life));
				Painter.DrawPoint(PaintJobTransformMode.World, p.Position, 6, p.Depth, c, PassOverwrite);
			}
		}
	}
}
