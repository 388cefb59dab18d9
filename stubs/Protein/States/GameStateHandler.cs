// Stand-in for the Protein engine's game-state machine: named states with activate/deactivate/update/draw callbacks,
// switched on the next Update, optionally through a leave transition (old state) and an enter transition (new state).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein.Graphics;

namespace Protein {
	/// <summary>Called when a switch happens, between the old state's deactivation and the new one's activation.</summary>
	public delegate void GameStateChangeDelegate(object activateData);

	/// <summary>Something that switches the game's states.</summary>
	public interface IGameStateService {
		void Switch(HashString name, object data, GameStateChangeDelegate change, IGameStateTransition enter, IGameStateTransition leave);
	}

	/// <summary>An animation over the screen while a state is left or entered.</summary>
	public interface IGameStateTransition {
		/// <summary>Starts the transition.</summary>
		void Begin();
		/// <summary>Advances it; true once it has finished.</summary>
		bool Update(GameTime gameTime);
		/// <summary>Draws it over the state.</summary>
		void Draw();
	}

	/// <summary>The engine's transitions: black fades.</summary>
	public static class GameStateTransitionPreset {
		public const float SlowSeconds = 0.8f, FastSeconds = 0.3f;

		/// <summary>From black to the picture.</summary>
		public static IGameStateTransition CreateFastFadeIn(GraphicsDevice d) => new Fade(FastSeconds, false);
		/// <summary>From the picture to black.</summary>
		public static IGameStateTransition CreateFastFadeOut(GraphicsDevice d) => new Fade(FastSeconds, true);
		public static IGameStateTransition CreateSlowFadeIn(GraphicsDevice d) => new Fade(SlowSeconds, false);
		public static IGameStateTransition CreateSlowFadeOut(GraphicsDevice d) => new Fade(SlowSeconds, true);

		sealed class Fade : IGameStateTransition {
			readonly float _seconds;
			readonly bool _out;
			float _elapsed;

			public Fade(float seconds, bool fadeOut) {
				_seconds = seconds;
				_out = fadeOut;
			}

			/// <summary>Opacity of the black cover.</summary>
			float Black => _out ? Math.Min(1, _elapsed / _seconds) : Math.Max(0, 1 - _elapsed / _seconds);

			public void Begin() {
				_elapsed = 0;
			}

			public bool Update(GameTime gameTime) {
				_elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
				return _elapsed >= _seconds;
			}

			public void Draw() {
				Painter.DrawRectangle(PaintJobTransformMode.None, new RectangleF(0, 0, Painter.ScreenWidth, Painter.ScreenHeight), 0,
					new Color(0, 0, 0, Black), PaintBlendMode.Alpha, PaintPass.OverUI2);
			}
		}
	}

	/// <summary>Named game states and the switches between them.</summary>
	public class GameStateHandler {
		sealed class State {
			public HashString Name;
			public Action<object> Activate;
			public Action Deactivate;
			public Action<GameTime> Update;
			public Action Draw;
		}

		readonly Dictionary<string, State> _states = new Dictionary<string, State>();
		State _current;
		// the switch under way
		State _target;
		object _data;
		GameStateChangeDelegate _change;
		IGameStateTransition _enter, _transition;
		bool _leaving;

		/// <summary>Name of the active state (empty before the first switch).</summary>
		public HashString Current => _current != null ? _current.Name : HashString.Empty;

		/// <summary>True from a Switch until its enter transition has finished.</summary>
		public bool IsTransitioning { get; private set; }

		/// <summary>Registers a state; every callback may be null.</summary>
		public void Register(HashString name, Action<object> activate, Action deactivate, Action<GameTime> update, Action draw) {
			_states[(string)name] = new State { Name = name, Activate = activate, Deactivate = deactivate, Update = update, Draw = draw };
		}

		/// <summary>Switches to a registered state at the next Update: the old state is frozen while leave runs, then it is
		/// deactivated, change is called with data, the new state is activated with data and runs while enter plays.
		/// A switch with transitions asked for while another is under way is ignored; one without takes over.</summary>
		public void Switch(HashString name, object data = null, GameStateChangeDelegate change = null, IGameStateTransition enter = null, IGameStateTransition leave = null) {
			if (!_states.TryGetValue((string)name, out State target)) {
				throw new ArgumentException("Unknown game state " + (string)name, nameof(name));
			}
			if (IsTransitioning && (enter != null || leave != null)) return;
			IsTransitioning = true;
			_target = target;
			_data = data;
			_change = change;
			_enter = enter;
			_leaving = true;
			_transition = leave;
			_transition?.Begin();
		}

		public void Update(GameTime gt) {
			if (IsTransitioning && _leaving) {
				if (_transition != null && !_transition.Update(gt)) return;
				State target = _target;
				object data = _data;
				GameStateChangeDelegate change = _change;
				_leaving = false;
				_transition = _enter;
				_transition?.Begin();
				IsTransitioning = _transition != null;
				_current?.Deactivate?.Invoke();
				change?.Invoke(data);
				_current = target;
				target.Activate?.Invoke(data);
			} else if (IsTransitioning && _transition.Update(gt)) {
				_transition = null;
				IsTransitioning = false;
			}
			_current?.Update?.Invoke(gt);
		}

		public void Draw() {
			_current?.Draw?.Invoke();
			_transition?.Draw();
		}
	}
}
