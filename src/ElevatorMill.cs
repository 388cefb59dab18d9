/*
 * Keeps a ring of ElevatorBase platforms circling around this object's Position. ReInit removes
 * any platforms it spawned earlier and adds ItemCount new, locked ones to the World, and it runs
 * from Initialize and whenever ItemCount is assigned. Each Update advances _currentDegree in
 * proportion to elapsed time and puts platform i on a circle of Radius, spaced evenly by angle.
 * Reset returns the angle to the configured Degree. In the editor, positions are recomputed with
 * zero elapsed time, and EditorBounds is grown to enclose every platform.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Editing;
using Protein.Map.ColliderMesh;
using Protein.Sound;
using Protein.TilengineAdapter;

namespace Game
{
    public class ElevatorMill : GameObject
    {
        private int _itemCount;
        private List<ElevatorBase> _items;
        private float _degree;
        private float _currentDegree;

        public int ItemCount
        {
            get { return _itemCount; }
            set
            {
                _itemCount = value;
                // Assigning the count respawns the whole ring at once, so Copy and editor edits
                // take effect immediately.
                ReInit();
            }
        }

        public float Radius { get; set; }

        [Description("Angle of rotation in degrees (0..360)")]
        public float Degree
        {
            get { return _degree; }
            set
            {
                // Setting the start angle also moves the live angle, so an editor change shows up
                // without a Reset.
                _degree = value;
                _currentDegree = value;
            }
        }

        [Description("How long a full rotation lasts in milliseconds")]
        [ContentSerializer(Optional = true)]
        public float DegreeMilliseconds { get; set; }

        public ElevatorMill()
        {
            Radius = 200;
            DegreeMilliseconds = 5000;
            _itemCount = 3;
            _items = new List<ElevatorBase>();
            Priority = GameObjectPriority.High;
        }

        private void ReInit()
        {
            // Before the object is in a World only the count is stored; Initialize calls ReInit
            // again later to spawn the platforms.
            if (World == null) return;

            for (var i = 0; i < _items.Count; i++)
            {
                World.Remove(_items[i]);
            }
            _items.Clear();

            for (var i = 0; i < _itemCount; i++)
            {
                var elevator = new ElevatorBase();
                // This row placement is temporary, because the next UpdateElevatorPositions moves
                // each platform onto the circle.
                elevator.Position = Position + new Vector2(i*200, 0);
                elevator.Locked = true;
                _items.Add(elevator);

                World.Add(elevator);
                elevator.Initialize();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            ReInit();
        }

        public override void Reset()
        {
            base.Reset();
            _currentDegree = _degree;
        }


        private void UpdateElevatorPositions(GameTime gameTime)
        {
            // The angle grows by 360 degrees every DegreeMilliseconds. For example, with 5000 ms
            // and a 16 ms frame it advances 360/5000*16 = 1.152 degrees; the value is not wrapped
            // to 0..360.
            _currentDegree +=(float)(360.0f/DegreeMilliseconds*gameTime.ElapsedGameTime.TotalMilliseconds);
            
            for (var i = 0; i < _items.Count; i++)
            {
                var e = _items[i];

                // Each platform is offset by an equal share of the circle; with three items the
                // offsets are 0, 120 and 240 degrees.
                var dir = 
                    new Vector2(1,0)
                    .RotateZ(MathHelper.ToRadians(_currentDegree + i * 360.0f / _items.Count));
                
                var p = Position + dir*Radius;

                // Movement is set to this frame's displacement and then added, so the platform
                // lands exactly on p and still reports how far it moved.
                e.Movement = p -e.Position;
                e.Position += e.Movement;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateElevatorPositions(gameTime);
        }

        public override void Editor_Draw()
        {
            base.Editor_Draw();

        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            // A default GameTime has zero elapsed time, so the angle holds still while positions
            // follow edits to Position, Radius or Degree.
            UpdateElevatorPositions(new GameTime());

            // Encapsulate all elevators
            var b = new RectangleF(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

            for (var i = 0; i < _items.Count; i++)
            {
                var e = _items[i];
                b.Encapsulate(e.EditorBounds);
            }

            EditorBounds = b;
        }

        public override void Editor_Drag(Vector2 position)
        {
            base.Editor_Drag(position);
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            var a = dest as ElevatorMill;
            if (a != null)
            {
                a.Degree = Degree;
                a.DegreeMilliseconds = DegreeMilliseconds;
                a.Radius = Radius;
                // ItemCount is assigned last, and its setter triggers ReInit on the destination.
                a.ItemCount = ItemCount;
            }
        }
    }
}
