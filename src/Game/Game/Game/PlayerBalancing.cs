/*
 * Holds the player's tunable movement values: camera framing, jump timing windows, and forces,
 * gravities, steering accelerations and on/off switches for each movement state (glide, jump,
 * double jump, bounce, fall, walk, brake, wall slide, wall jump, swim, die, tumble, stun, ground
 * pound, grind). The constructor gives every property a default, and the properties are plain
 * auto-properties carrying editor Description text. Properties marked ContentSerializer(Optional =
 * true) may be left out of serialized content, in which case the constructor default remains. The
 * other properties must appear there. Player states read these values; for example,
 * PlayerStateJumpfall uses PreJumpDuration, FallMaxVerticalAcceleration, DoubleJumpEnabled and
 * DoubleJumpForce.
 */
using Microsoft.Xna.Framework;
using Protein;
using Microsoft.Xna.Framework.Content;
using Protein.ComponentModel;

namespace Game
{
    public class PlayerBalancing
    {
        /// <summary>
        /// These defaults are what optional properties keep when content omits them, and what an
        /// instance built in code starts with.
        /// </summary>
        public PlayerBalancing()
        {
            MaxMovement = new Vector2(500, 500);
            // Negative Y puts the camera 40 px above the player, because positive Y points down in
            // this game: PlayerStateJumpfall adds gravity to Y and uses negative Y for upward
            // force.
            CameraOffset = new Vector2(0.0f, -40.0f);
            CameraLookRange = new Vector2(355.0f, 200.0f);

            // The two jump windows, both in milliseconds: 70 after leaving the ground and 100
            // before landing.
            PostJumpDuration = 70.0f;
            PreJumpDuration = 100.0f;
            CeilingSlideDuration = 300.0f;

            // GlideSpeed is ten times GlideMaxAcceleration, and the steering values are lower than
            // for a jump (300/200 against 720/600).
            GlideSpeed = 3000;
            GlideAcceleration = 300;
            GlideDeceleration = 200;
            GlideMaxAcceleration = 300;
            GlideOpenDuration = 200.0f;
            GlideEnabled = true;

            // Bounce launches at two thirds of JumpForce.
            BounceForce = 400.0f;

            // Jump steering shares its values with walking (720 accelerate, 600 decelerate, 300
            // cap), so horizontal control feels the same in the air and on the ground.
            JumpForce = 600.0f;
            JumpGravity = 1400.0f;
            JumpAcceleration = 720;
            JumpDeceleration = 600;
            JumpMaxAcceleration = 300;
            JumpDuration = 250.0f;

            // Every double jump value defaults to the matching single jump value, so a double jump
            // behaves like a first jump unless tuned.
            DoubleJumpEnabled = true;
            DoubleJumpForce = 600.0f;
            DoubleJumpGravity = 1400.0f;
            DoubleJumpAcceleration = 720.0f;
            DoubleJumpDeceleration = 600.0f;
            DoubleJumpMaxAcceleration = 300.0f;
            DoubleJumpDuration = 250.0f;
            // At 200 ms, just under the 250 ms DoubleJumpDuration, a ground pound becomes possible
            // near the end of the double jump's gravity-free window.
            DoubleJumpMinDurationToGroundPound = 200.0f;

            // FallGravity 3000 is more than twice JumpGravity 1400. FallMaxVerticalAcceleration
            // 1300 is the cap PlayerStateJumpfall applies to downward acceleration.
            FallGravity = 3000;
            FallAcceleration = 720;
            FallDeceleration = 600;
            FallMaxAcceleration = 300;
            FallMaxVerticalAcceleration = 1300.0f;
            FallTumbleThreshold = 1500.0f;

            WalkAcceleration = 720;
            WalkDeceleration = 600;
            WalkMaxAcceleration = 300;

            BrakeDeceleration = 800;
            // Derived rather than a literal: 300 * 0.75 = 225. It is computed once, here, so a
            // WalkMaxAcceleration loaded later from content does not change it. Set
            // BrakeMinAcceleration in content as well when changing the walk cap.
            BrakeMinAcceleration = WalkMaxAcceleration * 0.75f;

            WallslideGravity = 400.0f;
            WallslideEnabled = true;

            WalljumpJumpForce = new Vector2(200.0f, 300.0f);
            WalljumpEnabled = true;

            // In water the steering cap is 80, against 300 on land. The upward SwimForce of 5000
            // is a hundred times SwimGravity.
            SwimAcceleration = 300;
            SwimDeceleration = 150;
            SwimMaxAcceleration = 80;
            SwimGravity = 50;
            SwimForce = 5000;
            SwimEnabled = true;

            // Dying launches harder than a jump (800 against 600) but uses the same 1400 gravity.
            DieForce = 800.0f;
            DieGravity = 1400.0f;

            // Tumble and stun both lock the player for one second by default.
            TumbleDuration = 1000.0f;
            TumbleEnabled = true;

            StunDuration = 1000.0f;
            StunEnabled = true;

            GroundPoundEnabled = true;
            // Ground pound gravity is eight times FallGravity, with its own vertical cap of 4000
            // instead of the 1300 fall cap.
            GroundPoundGravity = 24000;
            // Spans x from -400 to 400 and y from -400 to 8, relative to its origin: 800 wide and
            // 408 tall.
            GroundPoundRectangle = new RectangleF(-400, -400, 800, 408);
            GroundPoundMaxVerticalAcceleration = 4000.0f;

            // With these defaults, moving slower than 4 px per second on a rail for 1500 ms drops
            // the player. Grinding is then blocked for 50 ms.
            GrindFallMovementThreshold = 4.0f;
            GrindPreFallDuration = 1500;
            GrindPostFallDuration = 50;
        }

        /// <summary>
        /// Not marked Optional, so serialized content has to supply this value, as it must for
        /// every property here without ContentSerializer(Optional = true).
        /// </summary>
        [Description("Maximum allowed movement in pixels per second.")]
        public Vector2 MaxMovement
        {
            get;
            set;
        }

        [Description("Camera offset in pixels relative to Player.")]
        public Vector2 CameraOffset
        {
            get;
            set;
        }

        [Description("Range in pixels when Player looks around.")]
        public Vector2 CameraLookRange
        {
            get;
            set;
        }

        [Description("When Player is falling down, still allow this amount of milliseconds to perform a Jump.")]
        public float PostJumpDuration
        {
            get;
            set;
        }

        /// <summary>
        /// PlayerStateJumpfall tests this as GetClickedMilliseconds("jump") &lt; PreJumpDuration
        /// while the button is still held. With 100, a press 99 ms before landing jumps and one
        /// made 100 ms before does not.
        /// </summary>
        [Description("When Player is falling down, allow this amount of milliseconds to perform a Jump before ground collision.")]
        public float PreJumpDuration
        {
            get;
            set;
        }

        [Description("How long the Player slides at the ceiling before gravity starts to pull him down again. Duration specified in milliseconds.")]
        public float CeilingSlideDuration
        {
            get;
            set;
        }

        #region Glide

        [Description("Value that pulls the Player down when gliding.")]
        public float GlideSpeed
        {
            get;
            set;
        }

        [Description("Value used to accelerate the Player when steering left or right.")]
        public float GlideAcceleration
        {
            get;
            set;
        }

        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        public float GlideDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible acceleration. The accumulated acceleration is clamped at this value.")]
        public float GlideMaxAcceleration
        {
            get;
            set;
        }

        [Description("How many milliseconds the imaginary batsuit needs to open. During this time, the Player still falls down with the usual JumpGravity. A (short) delay is neccessary as you can just click Jump even right before the ground and then the Player would switch to Glide again which feels bad.")]
        public float GlideOpenDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Optional, so content without this entry keeps gliding enabled from the constructor.
        /// </summary>
        [Description("Whether the Player is able to glide.")]
        [ContentSerializer(Optional=true)]
        public bool GlideEnabled
        {
            get;
            set;
        }

        #endregion

        #region Jump

        [Description("Value that is used to accelerate the Player upwards.")]
        public float JumpForce
        {
            get;
            set;
        }

        [Description("Value that pulls the Player down again.")]
        public float JumpGravity
        {
            get;
            set;
        }

        [Description("Value used to accelerate the Player when steering left or right.")]
        public float JumpAcceleration
        {
            get;
            set;
        }

        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        public float JumpDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible acceleration.")]
        public float JumpMaxAcceleration
        {
            get;
            set;
        }

        [Description("Gravity has no influency this amount of milliseconds when Gamer holds down the Jump button.")]
        public float JumpDuration
        {
            get;
            set;
        }

        /// <summary>
        /// PlayerStateJumpfall, when leaving for a double jump, sets vertical acceleration to
        /// -DoubleJumpForce. With 600, the double jump starts at 600 upward whatever the fall speed
        /// was.
        /// </summary>
        [ContentSerializer(Optional=true)]
        [Description("Value that is used to accelerate the Player upwards.")]
        public float DoubleJumpForce
        {
            get;
            set;
        }

        [Description("Value that pulls the Player down again.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpGravity
        {
            get;
            set;
        }

        [Description("Value used to accelerate the Player when steering left or right.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpAcceleration
        {
            get;
            set;
        }

        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible acceleration.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpMaxAcceleration
        {
            get;
            set;
        }

        [Description("Gravity has no influence this amount of milliseconds when Gamer holds down the Jump button.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Master switch: PlayerStateJumpfall.ActivateData forces its own flag to false whenever
        /// this is false, and the Jumpfall update checks both flags.
        /// </summary>
        [Description("Specifies whether the Player is able to double jump.")]
        [ContentSerializer(Optional = true)]
        public bool DoubleJumpEnabled
        {
            get;
            set;
        }

        [Description("Minimum time, in milliseconds, the Player must be in the DoubleJump state, before he can switch into GroundPound.")]
        [ContentSerializer(Optional = true)]
        public float DoubleJumpMinDurationToGroundPound
        {
            get;
            set;
        }

        #endregion

        #region Bounce

        [Description("Value that is used to accelerate the Player upwards.")]
        public float BounceForce
        {
            get;
            set;
        }

        #endregion

        #region Fall

        [Description("Value that pulls the Player down again.")]
        public float FallGravity
        {
            get;
            set;
        }

        [Description("Value used to accelerate the Player when steering left or right.")]
        public float FallAcceleration
        {
            get;
            set;
        }

        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        public float FallDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible horizontal acceleration.")]
        public float FallMaxAcceleration
        {
            get;
            set;
        }

        /// <summary>
        /// PlayerStateJumpfall applies this as Math.Min on Y after adding gravity. Downward values
        /// stop at 1300 by default, while upward (negative) values are not limited by it.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Maximum possible vertical acceleration, used in 'Fall' and 'Jumpfall' states.")]
        public float FallMaxVerticalAcceleration
        {
            get;
            set;
        }

        [Description("When this acceleration threshold is reached, the Player switches into tumble once on the ground.")]
        [ContentSerializer(Optional = true)]
        public float FallTumbleThreshold
        {
            get;
            set;
        }

        #endregion
               
        #region Walk

        [Description("Value used to accelerate the Player when steering left or right.")]
        public float WalkAcceleration
        {
            get;
            set;
        }

        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        public float WalkDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible acceleration.")]
        public float WalkMaxAcceleration
        {
            get;
            set;
        }
          
        #endregion
        
        #region Brake

        [Description("Value used to accelerate the Player when steering left or right.")]
        public float BrakeDeceleration
        {
            get;
            set;
        }

        /// <summary>
        /// Its default comes from WalkMaxAcceleration at construction time; see the constructor.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Minimum acceleration the Player must reach to brake." )]
        public float BrakeMinAcceleration
        {
            get;
            set;
        }

        #endregion

        #region Wallslide

        [Description("Value that pulls the Player down.")]
        public float WallslideGravity
        {
            get;
            set;
        }

        [Description("Specifies whether the Player can perform a Wallslide at all.")]
        [ContentSerializer(Optional = true)]

        public bool WallslideEnabled
        {
            get;
            set;
        }

        #endregion

        #region Walljump

        [Description("Force the Player uses to jump off wall, pretty much the same as acceleration")]
        public Vector2 WalljumpJumpForce
        {
            get;
            set;
        }

        [Description("Specifies whether the Player can perform a Walljump at all.")]
        [ContentSerializer(Optional = true)]
        public bool WalljumpEnabled
        {
            get;
            set;
        }

        #endregion

        #region Swim

        [ContentSerializer(Optional = true)]
        [Description("Value used to accelerate the Player when steering left or right.")]
        public float SwimAcceleration
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Description("Value used to decelerate the Player when steering in the opposite direction.")]
        public float SwimDeceleration
        {
            get;
            set;
        }

        [Description("Maximum possible acceleration.")]
        [ContentSerializer(Optional = true)]
        public float SwimMaxAcceleration
        {
            get;
            set;
        }

        [Description("Value that pulls the Player down.")]
        [ContentSerializer(Optional = true)]
        public float SwimGravity
        {
            get;
            set;
        }

        [Description("Value that pushes the Player up.")]
        [ContentSerializer(Optional = true)]
        public float SwimForce
        {
            get;
            set;
        }

        /// <summary>
        /// Optional and true by default, so content must set it to false explicitly to make water
        /// deadly.
        /// </summary>
        [Description("Whether the Player is able to swim. If SwimEnabled=false and Player jumps into water, Player will switch into die state.")]
        [ContentSerializer(Optional = true)]
        public bool SwimEnabled
        {
            get;
            set;
        }

        #endregion

        #region Die

        [ContentSerializer(Optional = true)]
        [Description("Value that is used to accelerate the Player upwards.")]
        public float DieForce
        {
            get;
            set;
        }

        [Description("Value that pulls the Player down again.")]
        [ContentSerializer(Optional = true)]
        public float DieGravity
        {
            get;
            set;
        }

        #endregion

        #region Tumble

        [Description("How many milliseconds the tumble state lasts. During this time, the Player cannot move.")]
        [ContentSerializer(Optional = true)]
        public float TumbleDuration
        {
            get;
            set;
        }

        [Description("Specifies whether the Player is able to tumble.")]
        [ContentSerializer(Optional = true)]
        public bool TumbleEnabled
        {
            get;
            set;
        }
                
        #endregion

        #region GroundPound

        [Description("Gets/sets whether the Player is able to perform ground-pounds. It's a move that can break/activate objects from above.")]
        [ContentSerializer(Optional = true)]
        public bool GroundPoundEnabled
        {
            get;
            set;
        }

        [Description("Value that pulls the Player down again.")]
        [ContentSerializer(Optional = true)]
        public float GroundPoundGravity
        {
            get;
            set;
        }

        /// <summary>
        /// Has no Description, unlike its neighbours. The default is set in the constructor.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public RectangleF GroundPoundRectangle
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Description("Maximum possible vertical acceleration.")]
        public float GroundPoundMaxVerticalAcceleration
        {
            get;
            set;
        }

        #endregion

        #region Stun

        [ContentSerializer(Optional = true)]
        [Description("How many milliseconds the stun state lasts. During this time, the Player cannot move.")]
        public float StunDuration
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Description("Specifies whether the Player can get stunned.")]
        public bool StunEnabled
        {
            get;
            set;
        }

        #endregion

        #region Grind

        [Description("Movement in Pixel per Seconds. When player movement is less than GrindFallMovementThreshold, Player will fall of the rail.")]
        [ContentSerializer(Optional = true)]
        public float GrindFallMovementThreshold
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Description("How many milliseconds to wait before player falls of rail, if player movement is less than GrindFallMovementThreshold.")]
        public float GrindPreFallDuration
        {
            get;
            set;
        }

        [Description("How many milliseconds to wait before the player can grind again, if player fell of a rail.")]
        [ContentSerializer(Optional = true)]
        public float GrindPostFallDuration
        {
            get;
            set;
        }

        #endregion
    }
}
