/*
 * Loads small worlds from XML through the shared test game and drives them by calling only the
 * world's Update, each call one fixed 20 ms step, with no input events, components or drawing.
 * Each test awaits TestGame.Enter first so the game, its content and the world are used on the
 * game's thread. Touch stands in for the player's contact: it queries what an object with one
 * ability touches and hands back the partner's property, which the test then executes. Checkpoint
 * snapshots, pools, trails and triggers are checked through their public effects on positions and
 * flags.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Protein;
using Xunit;

namespace Game.Tests {
	/// <summary>Worlds loaded from XML run the game's own level objects: activation, interactions, collision, trails,
	/// checkpoints and pools.</summary>
	[Collection("Game")]
	public sealed class WorldTests {
		/// <summary>
		/// A bare object that implements IPlayableGameObject; the trigger test adds it so the
		/// trigger zone has a playable object to see entering.
		/// </summary>
		sealed class Walker : GameObject, IPlayableGameObject {
		}

		/// <summary>A world of these objects (and sprite sheet) with a fresh game statistic, as a level starts.</summary>
		static GameWorld Load(string objects, string sheet = "", Action<GameWorld> beforeInitialize = null) {
			// The one game outlives every test, so each load gets a new statistic rather than
			// counts left over from earlier worlds.
			TestGame.Game.GameStatistic = new GameStatistic(TestGame.Game);
			// The sheet markup goes before Objects; the default empty string leaves the world
			// without a sprite sheet.
			return TestGame.World($"<GameWorld Name=\"loc_test\">{sheet}<Objects>{objects}</Objects></GameWorld>", beforeInitialize);
		}

		/// <summary>
		/// Updates the world alone, frames times 20 ms of game time: 25 frames are 500 ms.
		/// </summary>
		static void Run(GameWorld world, int frames) {
			for (int i = 0; i < frames; i++) world.Update(TestGame.Step);
		}

		// Touches what lies at the bounds with one ability, as the player does, and returns the partner's property.
		static T Touch<T>(GameWorld world, ulong ability, RectangleF bounds, out InteractionObject toucher) where T : InteractionProperty {
			// Only the first hit counts, and the property is taken for the same ability value the
			// touch was made with; no hit gives null.
			var result = TestGame.Touch(world, ability, bounds, out toucher);
			return result.Count == 0 ? null : (T)result[0].GetProperty(ability);
		}

		[Fact]
		public async Task WorldInitializesUpdatesAndFindsObjectsByUidActivatingThoseTheCameraSees() {
			await TestGame.Enter();
			// Initialized fires inside Initialize, so the handler has to be attached in
			// beforeInitialize to be counted.
			int initialized = 0;
			var world = Load("<Checkpoint UID=\"levelstart\" Position=\"0 0\"/><Trampoline UID=\"far\" Position=\"5000 0\"/>",
				beforeInitialize: w => w.Initialized += (s, e) => initialized++);
			var start = Assert.IsType<Checkpoint>(world.FindByUID("levelstart"));
			var far = Assert.IsType<Trampoline>(world.FindByUID("far"));
			Assert.Equal(1, initialized);
			Assert.Equal("loc_test", (string)world.Name);

			// Activation follows the camera: after one update the start checkpoint near it is
			// active and the object at 5000 is not, until the camera moves there.
			Run(world, 1);
			Assert.True(start.Active);
			Assert.False(far.Active);

			world.Camera.SetPosition(new Vector2(5000, 0));
			Run(world, 1);
			Assert.False(start.Active);
			Assert.True(far.Active);
			Assert.Null(world.FindByUID("missing"));
		}

		[Fact]
		public async Task DiamondTouchedWithTheCollectAbilityIsCollectedAndStaysCollectedAtACheckpointRestore() {
			await TestGame.Enter();
			var world = Load("<Checkpoint UID=\"levelstart\"/><Diamond UID=\"gem\" Position=\"100 0\" FrameName=\"gem\" Category=\"None\"/>");
			var gem = (Diamond)world.FindByUID("gem");
			Run(world, 1);

			var collect = Touch<CollectInteractionProperty>(world, 2ul, gem.Interaction.Bounds, out var player);
			var context = new CollectInteractionProperty.Context();
			collect.Execute(player, ref context);
			Run(world, 1);

			Assert.True(gem.Terminated);
			Assert.False(gem.Active);
			Assert.Null(Touch<CollectInteractionProperty>(world, 2ul, gem.Interaction.Bounds, out _));
			// Clearing to the level start and restoring must not bring the collected gem back.
			world.CheckpointedHandler.Clear((Checkpoint)world.FindByUID("levelstart"));
			world.CheckpointedHandler.Restore(world);
			Assert.True(gem.Terminated);
		}

		[Fact]
		public async Task TrampolineBouncesWithItsForceThenRecovers() {
			await TestGame.Enter();
			var world = Load("<Trampoline UID=\"t\" FrameName=\"trampoline\" Force=\"900\"/>");
			var trampoline = (Trampoline)world.FindByUID("t");
			Run(world, 1);

			var bounce = Touch<BounceInteractionProperty>(world, 32768ul, trampoline.Interaction.Bounds, out var player);
			var context = new BounceInteractionProperty.Context();
			bounce.Execute(player, ref context);
			Assert.Equal(900, context.Force);

			Run(world, 1);
			// One update after the bounce the trampoline offers no bounce; after 25 more frames
			// (500 ms) it offers one again.
			Assert.Null(Touch<BounceInteractionProperty>(world, 32768ul, trampoline.Interaction.Bounds, out _));
			Run(world, 25);
			Assert.NotNull(Touch<BounceInteractionProperty>(world, 32768ul, trampoline.Interaction.Bounds, out _));
		}

		[Fact]
		public async Task ElevatorCarriesItsRiderAlongItsTrail() {
			await TestGame.Enter();
			var world = Load("""
				<Elevator UID="lift" FrameName="lift" TrailMode="Once">
				  <Trail><Trail Duration="1000"><Keys><Vector2>0 0</Vector2><Vector2>200 -100</Vector2></Keys></Trail></Trail>
				</Elevator>
				""");
			var lift = (Elevator)world.FindByUID("lift");
			Assert.Equal(Vector2.Zero, lift.Position);

			// The trail lasts 1000 ms and 25 frames are 500 ms, so the lift is halfway: (200,
			// -100) / 2 = (100, -50).
			Run(world, 25);
			Assert.Equal(100, lift.Position.X, 2);
			Assert.Equal(-50, lift.Position.Y, 2);
			var transport = Touch<TransportInteractionProperty>(world, 1ul, lift.Interaction.Bounds, out var rider);
			Vector2 carried = transport.Execute(rider, new TransportInteractionProperty.Context { Action = TransportInteractionProperty.Action.Transport });
			// The rider is carried one frame's movement: 200 / 50 frames = 4 and -100 / 50 = -2.
			Assert.Equal(4, carried.X, 2);
			Assert.Equal(-2, carried.Y, 2);

			// 65 frames in all are 1300 ms, past the trail's end, and with TrailMode Once the lift
			// rests at the last key with no movement.
			Run(world, 40);
			Assert.Equal(200, lift.Position.X, 2);
			Assert.Equal(-100, lift.Position.Y, 2);
			Assert.Equal(Vector2.Zero, lift.Movement);
		}

		[Fact]
		public async Task TriggerZoneStartsAWaitingElevatorWhenThePlayerEntersIt() {
			await TestGame.Enter();
			// The walker starts at 400, outside the trigger's hit box, so the waiting lift must
			// not move until it is placed at the origin.
			var walker = new Walker { Position = new Vector2(400, 0) };
			var world = Load("""
				<TriggerObject HitBox="-50 -50 100 100" EnterAction="DrawOn"><Targets><HashString>lift</HashString></Targets></TriggerObject>
				<Elevator UID="lift" Position="0 -200" WaitForTrigger="true">
				  <Trail><Trail><Keys><Vector2>0 -200</Vector2><Vector2>100 -200</Vector2></Keys></Trail></Trail>
				</Elevator>
				""", beforeInitialize: w => w.Add(walker));
			var lift = (Elevator)world.FindByUID("lift");
			Run(world, 10);
			Assert.Equal(new Vector2(0, -200), lift.Position);

			walker.Position = Vector2.Zero;
			Run(world, 10);
			Assert.True(lift.Position.X > 0);
		}

		[Fact]
		public async Task CheckpointRestoresAMovedObjectToItsSnapshot() {
			await TestGame.Enter();
			var world = Load("<Checkpoint UID=\"cp\"/><GenericEnemy UID=\"foe\" Position=\"0 -100\" FrameName=\"foe\" MoveFrameName=\"foe\"/>");
			var foe = (GenericEnemy)world.FindByUID("foe");
			var handler = world.CheckpointedHandler;
			Run(world, 10);
			Assert.True(foe.Position.Y > -100);

			// the enemy marks its state; the checkpoint keeps it, later falling is undone
			handler.Add(foe);
			handler.Clear((Checkpoint)world.FindByUID("cp"));
			Vector2 atCheckpoint = foe.Position;
			Run(world, 10);
			Assert.True(foe.Position.Y > atCheckpoint.Y);
			handler.Restore(world);
			Assert.Equal(atCheckpoint, foe.Position);
			Assert.True(handler.IsRestorable);
		}

		[Fact]
		public async Task PooledFallingDeathIsReusedOnceItLeftTheView() {
			await TestGame.Enter();
			// A pool of one: while its single hazard is out, FromPool returns null.
			var world = Load("", beforeInitialize: w => w.CreatePool(typeof(PoolableFallingDeath), 1));
			var hazard = world.FromPool<PoolableFallingDeath>();
			Assert.NotNull(hazard);
			Assert.Null(world.FromPool<PoolableFallingDeath>());

			hazard.TriggerFall();
			Run(world, 5);
			Assert.True(hazard.Active);
			Assert.Null(world.FromPool<PoolableFallingDeath>());

			// Moving the camera far off takes the hazard out of view, which terminates it and
			// returns it to the pool.
			world.Camera.SetPosition(new Vector2(10000, 0));
			Run(world, 1);
			Assert.True(hazard.Terminated);
			Assert.Same(hazard, world.FromPool<PoolableFallingDeath>());
		}

		[Fact]
		public async Task EnemyStandsOnOptimizedGroundStopsAtAWallAndFallsOffTheEdge() {
			await TestGame.Enter();
			var world = Load("""
				<GenericObject FrameName="floor"/>
				<GenericObject Position="-40 -200" FrameName="wall"/>
				<GenericEnemy UID="foe" Position="200 -60" FrameName="foe" MoveFrameName="foe" TurnIfGroundless="false"/>
				""", """
				<SpriteSheet><SpriteSheet><Animations>
				  <SpriteAnimation Name="floor"><Frames><SpriteFrame TexFrame="0 0 400 40"/></Frames></SpriteAnimation>
				  <SpriteAnimation Name="wall"><Frames><SpriteFrame TexFrame="0 0 40 200"/></Frames></SpriteAnimation>
				  <SpriteAnimation Name="foe"><Frames><SpriteFrame TexFrame="0 0 32 32"/></Frames></SpriteAnimation>
				</Animations></SpriteSheet></SpriteSheet>
				""", w => {
					w.Optimizers.Add(new GenericObjectReplacer());
					w.Optimizers.Add(new InvisibleBlockReplacer());
				});
			// The optimizers replace every GenericObject during loading, so the enemy stands on
			// the replacements.
			Assert.DoesNotContain(world.Objects, o => o is GenericObject);
			var foe = (GenericEnemy)world.FindByUID("foe");

			// lands on the floor, walks left to the wall, turns and walks off the floor's right edge
			Run(world, 40);
			// With the foe 32 high and the floor from 0 to 40, a Y of -32 puts the foe's bottom on
			// the floor's top.
			Assert.Equal(-32, foe.Position.Y, 3);
			float left = foe.Position.X;
			for (int i = 0; i < 150; i++) {
				Run(world, 1);
				left = Math.Min(left, foe.Position.X);
			}
			// The wall spans -40 to 0, so the leftmost X of 0 is the foe stopped at the wall's
			// right side.
			Assert.Equal(0, left, 3);
			Assert.Equal(-32, foe.Position.Y, 3);

			Run(world, 200);
			// TurnIfGroundless is false, so the foe passes X 368 (floor width 400 minus its 32)
			// and falls below the floor's bottom at 40.
			Assert.True(foe.Position.X > 368);
			Assert.True(foe.Position.Y > 40);
		}
	}
}
