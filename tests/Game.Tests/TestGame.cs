using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The one rule of the suite for everything that needs MonoGame: one <see cref="Game1"/> for the whole test run, made and
	/// initialized on first use on a thread of its own, kept referenced and never disposed. GL and SDL work only on the
	/// thread that made the window; a disposed game shuts OpenAL's music streamer and SDL and leaves GL contexts that crash a
	/// later game; a second game takes MonoGame's keyboard from the first; an unreferenced one is finalized at a random moment.
	/// A test that uses the game, its device, services or content is in [Collection("Game")] and starts with
	/// <c>await TestGame.Enter();</c>, which runs the rest of the test on the game's thread.
	/// </summary>
	static class TestGame
	{
		/// <summary>The time of one frame of a test's own world or objects.</summary>
		public static readonly GameTime Step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));

		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Type XnaGame = typeof(Microsoft.Xna.Framework.Game);
		static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
		/// <summary>
		/// A background thread, so it never keeps the process alive once the test run ends; it runs
		/// the queued continuations one at a time, in order.
		/// </summary>
		static readonly Thread GameThread = new Thread(() => { foreach (Action next in Work.GetConsumingEnumerable()) next(); }) { IsBackground = true };
		static readonly string Temp = Directory.CreateTempSubdirectory("game-tests").FullName;
		static readonly HashSet<Keys> Held = new HashSet<Keys>();
		static Game1 _game;
		static TimeSpan _total;
		static int _roots;

		[DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);
		[DllImport("libSDL2-2.0.so.0")] static extern void SDL_ShowWindow(IntPtr window);

		static TestGame()
		{
			GameThread.Start();
			// Cleanup at exit is best effort; an IOException from files still in use is swallowed.
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Temp, true); } catch (IOException) { } };
		}

		/// <summary>Awaited first by a test that touches the game: the rest of the test runs on the game's thread.</summary>
		public static ThreadSwitch Enter() { return default; }

		public readonly struct ThreadSwitch : INotifyCompletion
		{
			public ThreadSwitch GetAwaiter() { return this; }
			/// <summary>
			/// Already on the game's thread means the await goes on at once, with no queueing.
			/// </summary>
			public bool IsCompleted { get { return Thread.CurrentThread == GameThread; } }
			/// <summary>
			/// Queues the rest of the test onto the game's thread.
			/// </summary>
			public void OnCompleted(Action continuation) { Work.Add(continuation); }
			public void GetResult() { }
		}

		/// <summary>The game, made as Game1.Main makes it and initialized on first use. The loader loads on the game's
		/// thread (-NoMTL), the savegame goes to a temporary folder, and the game's own leaderboard sync stays off
		/// (-NoLeaderboard) so that no test's network peers meet it.</summary>
		public static Game1 Game
		{
			get
			{
				// Every use of the game goes through this check, so a test that forgot Enter fails
				// here rather than crashing in GL or SDL.
				if (Thread.CurrentThread != GameThread) throw new InvalidOperationException("await TestGame.Enter() first");
				if (_game == null)
				{
					Commandline.SetParam("-NoMTL", true);
					Commandline.SetParam("-NoLeaderboard", true);
					SaveDevice.Folder = Root();
					_game = new Game1();
					// Initializes without Run, so the game never enters its own loop and the tests
					// drive each frame.
					XnaGame.GetMethod("DoInitialize", Private).Invoke(_game, null);
					SDL_ShowWindow(_game.Window.Handle);
					Pump();
					_game.GraphicsDevice.Present(); // Mesa takes the window's size at a swap
				}
				return _game;
			}
		}

		/// <summary>Handles SDL's waiting events as MonoGame's run loop does: keys into MonoGame's keyboard, window changes,
		/// the virtual pad's arrival.</summary>
		static void Pump()
		{
			object platform = XnaGame.GetField("Platform", Private).GetValue(Game);
			platform.GetType().GetMethod("SdlRunLoop", Private).Invoke(platform, null);
		}

		/// <summary>Runs test frames until frame(n), n from 1, returns false or max frames ran; returns the last n. A test frame
		/// handles SDL's events and updates the game's components (the KeyBoard feeds the virtual pad from the keys, the
		/// Guide and the save device finish their work) but not its states. Keys still pressed are released at the end.</summary>
		public static int Frames(Func<int, bool> frame, int max = 600)
		{
			int n = 0;
			try
			{
				while (n < max)
				{
					Pump();
					// The list is taken before any update, so a component that adds or removes
					// components does not break the loop.
					foreach (IUpdateable c in Game.Components.OfType<IUpdateable>().Where(c => c.Enabled).OrderBy(c => c.UpdateOrder).ToList()) c.Update(Step);
					if (!frame(++n)) break;
				}
			}
			finally
			{
				// Releases every key a test left down and feeds that to the KeyBoard, so the next
				// test starts with none pressed.
				foreach (Keys key in Held.ToList()) Key(key, false);
				Pump();
				KeyBoard.Instance.Update(Step);
			}
			// n is the last frame that ran; it is never more than max.
			return n;
		}

		/// <summary>Runs test frames 10 ms apart until frame() returns true, for work the game does on other threads
		/// (loading a song, saving), and asserts that it did within 10 s.</summary>
		public static void WaitFor(Func<bool> frame)
		{
			bool done = false;
			Frames(n =>
			{
				done = frame();
				if (!done) Thread.Sleep(10);
				return !done;
			}, 1000);
			// Fails the test when the work was not done in time.
			Assert.True(done);
		}

		/// <summary>Runs whole frames of the game (events, update, draw), each a fixed step of its target time, until done()
		/// holds (true) or max frames ran (false).</summary>
		public static bool Run(Func<bool> done, int max = 600)
		{
			for (int i = 0; i < max; i++)
			{
				Pump();
				// _total is shared by every Run, so game time only moves forward across tests.
				_total += Game.TargetElapsedTime;
				var time = new GameTime(_total, Game.TargetElapsedTime);
				XnaGame.GetMethod("DoUpdate", Private).Invoke(Game, new object[] { time });
				XnaGame.GetMethod("DoDraw", Private).Invoke(Game, new object[] { time });
				if (done()) return true;
			}
			return false;
		}

		/// <summary>Presses or releases a key as the keyboard does: an SDL key event, seen in the next frame.</summary>
		public static void Key(Keys key, bool down)
		{
			(int code, int scan) = key switch {
				Keys.Enter => (13, 40), Keys.Space => (32, 44), Keys.Right => (0x4000004F, 79), Keys.Left => (0x40000050, 80),
				Keys.Down => (0x40000051, 81), Keys.Up => (0x40000052, 82), Keys.Back => (8, 42),
				Keys.X => (120, 27),
				_ => throw new ArgumentException("no SDL code for " + key)
			};
			// The event starts zeroed; the fields follow SDL's keyboard event layout, with one
			// type for down and another for up.
			var e = new byte[56];
			BitConverter.GetBytes(down ? 0x300u : 0x301u).CopyTo(e, 0);
			e[12] = (byte)(down ? 1 : 0);
			BitConverter.GetBytes(scan).CopyTo(e, 16);
			BitConverter.GetBytes(code).CopyTo(e, 20);
			SDL_PushEvent(e);
			// Remembered so that Frames can release it.
			if (down) Held.Add(key); else Held.Remove(key);
		}

		/// <summary>Types text into the game window as the keyboard does: an SDL text event, seen in the next frame.</summary>
		public static void Type(string text)
		{
			var e = new byte[56];
			BitConverter.GetBytes(0x303u).CopyTo(e, 0);
			// Bytes after the text stay zero; CopyTo throws when the text takes more than 44 UTF-8
			// bytes.
			System.Text.Encoding.UTF8.GetBytes(text).CopyTo(e, 12);
			SDL_PushEvent(e);
		}

		/// <summary>A new empty folder, deleted when the test run ends.</summary>
		public static string Root()
		{
			// Numbered folders under the run's temporary folder, so two calls never share one.
			return Directory.CreateDirectory(Path.Combine(Temp, (++_roots).ToString())).FullName;
		}

		/// <summary>A content manager on the game over a new content root that holds the asset's XML and the game's fonts and songs.</summary>
		public static GameContentManager Content(string asset, string xml)
		{
			string root = Root(), path = Path.Combine(root, asset + ".xml");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, xml);
			foreach (string folder in new[] { "Fonts", "Music" })
				Directory.CreateSymbolicLink(Path.Combine(root, folder), Path.Combine(AppContext.BaseDirectory, "Content", folder));
			return new GameContentManager(Game.Services, root);
		}

		/// <summary>Loads a world from its XML and initializes it on the game, as Ingame.Load does a level; before runs in
		/// between (optimizers, pools, added objects).</summary>
		public static GameWorld World(string xml, Action<GameWorld> before = null)
		{
			GameContentManager content = Content("w", xml);
			var world = content.Load<GameWorld>("w");
			// Runs after loading and before Initialize, so optimizers and pools added here take
			// part in initialization.
			before?.Invoke(world);
			world.Initialize(Game, content);
			return world;
		}

		/// <summary>What an object with these abilities at these bounds touches in the world, as the player's touches are found.</summary>
		public static CollisionQueryResult<InteractionObject> Touch(GameWorld world, ulong abilities, RectangleF bounds, out InteractionObject toucher)
		{
			// A bare GameObject's interaction object at the given bounds, given only the abilities
			// passed.
			toucher = new InteractionObject(new GameObject(), world.Map.Interaction) { Bounds = bounds };
			toucher.ActivateAbility(abilities);
			var result = new CollisionQueryResult<InteractionObject>();
			world.InteractionHandler.Intersect(toucher, result);
			return result;
		}

		/// <summary>A private field of the game's code that a test looks at.</summary>
		public static T Field<T>(object owner, string name)
		{
			// Finds only instance fields declared on the owner's own type; a missing name throws
			// because GetField returns null.
			return (T)owner.GetType().GetField(name, Private).GetValue(owner);
		}
	}
}
