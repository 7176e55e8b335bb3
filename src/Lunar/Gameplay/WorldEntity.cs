/*
 * Base for entities placed in the tile world: it keeps position, floor, facing, the current action
 * and a short trail of past positions, and it moves the entity with collision. TryMove turns a
 * direction or offset into a probe point just ahead of the collision box and asks the World
 * whether that spot is solid. It can bend a blocked move into a slide, then commits through
 * SetPosition, which also updates the spatial Grid. SetAction lets a subclass refuse a change
 * through ChangeAction before the action timer is reset. Most other members are virtual hooks with
 * inert defaults.
 */
using Lunar.Sprites;
using Lunar.Utils;
using System;
using UnityEngine;
using Lunar.Core;

namespace Lunar.Gameplay
{
    public abstract class WorldEntity<TileKind, ActionKind> : GameEntity
    {
        public Single under;

        private Single _animationSpeed = -1;

        /// <summary>
        /// Chosen on first read. The -1 start value marks it unset, and once a value between 0.9
        /// and 1.1 is stored it stays fixed for this entity.
        /// </summary>
        public Single AnimationSpeed
        {
            get
            {
                if (_animationSpeed < 0)
                {
                    _animationSpeed = MathUtils.RandomFloat(0.9f, 1.1f);
                }

                return _animationSpeed;
            }
        }
        public Single alpha = 1;

        public virtual bool DoDamage(
            WorldEntity<TileKind, ActionKind> source,
            ref Int32 dmg, Single dx, Single dy)
        {
            return false;
        }

        protected override void Init()
        {
            alpha = 1;
        }

        /// <summary>
        /// Holds the last eight sampled positions with the newest at index 0; Update fills it.
        /// </summary>
        Vector2[] historic = new Vector2[8];

        public Single ActionTime { get { return _actionTime; } }
        public void ResetAction() { _actionTime = Time.time; }

        public ActionKind CurrentAction { get { return _currentAction; } }
        protected virtual bool ChangeAction(ActionKind action)
        {
            return false;
        }

        /// <summary>
        /// Asking for the current action again returns false without calling ChangeAction or
        /// resetting the timer. Otherwise the subclass decides through ChangeAction, and the action
        /// and ActionTime change only when it returns true.
        /// </summary>
        public Boolean SetAction(ActionKind action)
        {
            if (CurrentAction.Equals(action))
            {
                return false;
            }
            if (ChangeAction(action))
            {
                _currentAction = action;
                ResetAction();
                return true;
            }
            return false;
        }

        private Single _actionTime;
        private ActionKind _currentAction;
        protected Int32 _currentFrame;
        public Int32 CurrentFrame { get { return _currentFrame; } }

        private Single _posX;
        public Single PositionX { get { return _posX; } }
        private Single _posY;
        public Single PositionY { get { return _posY; } }
        public Int32 Floor;
        protected Single _dX;
        public Single DirX { get { return _dX; } }
        protected Single _dY;
        public Single DirY { get { return _dY; } }
        protected EntityDirection _currentDir;
        public EntityDirection CurrentDirection { get { return _currentDir; } }

        Single lastHistoric = 0f;
        const Single historicDelta = 0.12f;

        public override void GetDirection(out Single dX, out Single dY)
        {
            dX = DirX;
            dY = DirY;
        }

        public void SetDirection(EntityDirection direction)
        {
            _currentDir = direction;
            WorldEntity<TileKind, ActionKind>.GetDirectionVectors(direction, out _dX, out _dY);
        }

        /// <summary>
        /// Stores the given vector as is, so it need not match the named direction.
        /// </summary>
        public void SetDirection(EntityDirection direction, Int32 dx, Int32 dy)
        {
            _currentDir = direction;
            _dX = dx;
            _dY = dy;
        }

        public virtual void GetCollisionArea(out Single x1, out Single y1, out Single x2, out Single y2)
        {
            const Single size = 0.5f;
            x1 = -size;
            y1 = -size;
            x2 = size;
            y2 = size;
        }

        public virtual void OnCollision(WorldEntity<TileKind, ActionKind> entity)
        {

        }

        public override void GetPosition(out Single x, out Single y)
        {
            x = _posX;
            y = _posY;
        }

        /// <summary>
        /// Calls Grid.UpdateEntity after storing the coordinates; writing the fields directly would
        /// leave the grid holding the old spot.
        /// </summary>
        public override void SetPosition(Single x, Single y)
        {
            _posX = x;
            _posY = y;
            Grid.UpdateEntity(this);
        }

        /// <summary>
        /// East and West swap, and South gives North. Every other value, North included, gives
        /// South.
        /// </summary>
        public static EntityDirection GetOppositeDirection(EntityDirection dir)
        {
            switch (dir)
            {
                case EntityDirection.East: return EntityDirection.West;
                case EntityDirection.West: return EntityDirection.East;
                case EntityDirection.South: return EntityDirection.North;
                default: return EntityDirection.South;
            }
        }

        /// <summary>
        /// North is +y and South is -y; any other value gives a zero vector.
        /// </summary>
        public static void GetDirectionVectors(EntityDirection dir, out Single dX, out Single dY)
        {
            dX = 0;
            dY = 0;
            switch (dir)
            {
                case EntityDirection.East: dX = 1; break;
                case EntityDirection.West: dX = -1; break;
                case EntityDirection.North: dY = 1; break;
                case EntityDirection.South: dY = -1; break;
            }
        }

        /// <summary>
        /// Converts the direction to a unit vector scaled by speed. Only one axis is ever non-zero,
        /// so the diagonal scaling in the other overload never applies to these calls.
        /// </summary>
        protected Boolean TryMove(World<TileKind, ActionKind> world, EntityDirection direction, Single speed, Boolean canSlide, Boolean flying)
        {
            Single moveX, moveY;
            GetDirectionVectors(direction, out moveX, out moveY);

            moveX *= speed;
            moveY *= speed;

            return TryMove(world, moveX, moveY, canSlide, flying);
        }

        protected Boolean TryMove(World<TileKind, ActionKind> world, Single moveX, Single moveY, Boolean canSlide, Boolean flying)
        {
            // A zero offset returns false and leaves the position unchanged.
            if (moveX == 0 && moveY == 0)
            {
                return false; ;
            }

            Boolean diagonal = moveX != 0 && moveY != 0;

            // Scaling both axes by about 1/sqrt(2) keeps diagonal speed close to straight speed: 1
            // on each axis becomes 0.707, a length of about 1.0.
            if (diagonal)
            {
                moveX *= 0.707f;
                moveY *= 0.707f;
            }

            Single posX, posY;
            GetPosition(out posX, out posY);

            Single lx1, ly1, lx2, ly2;
            GetCollisionArea(out lx1, out ly1, out lx2, out ly2);

            const Single margin = 0.1f;

            Single wide = (lx2 - lx1);
            Single tall = (ly2 - ly1);

            // The probe point starts at the box's side that faces the move (the max side for a
            // positive move, the min side for a negative one, the centre on an axis that does not
            // move) and is pushed ahead by the move times the box size plus margin; with a 1x1 box
            // and moveX 0.1 it lies 0.11 ahead.
            Single tx = posX + (moveX > 0 ? lx2 : moveX < 0 ? lx1 : (lx1 + lx2) * 0.5f) + (moveX * (wide + margin));
            Single ty = posY + (moveY > 0 ? ly2 : moveY < 0 ? ly1 : (ly1 + ly2) * 0.5f) + (moveY * (tall + margin));

            Boolean canMove = true;

            Boolean solid = world.isSolidPosition(tx, ty, Floor, flying);

            // Besides the probe point, a vertical move also checks half the box width to each
            // side, and a horizontal move checks half the box height above and below. This keeps a
            // box from slipping past a corner that the centre line misses.
            if (!solid && moveY != 0)
            {
                Single adjust = wide * 0.5f;
                solid = world.isSolidPosition(tx - adjust, ty, Floor, flying)
                     || world.isSolidPosition(tx + adjust, ty, Floor, flying);
            }

            if (!solid && moveX != 0)
            {
                Single adjust = tall * 0.5f;
                solid = world.isSolidPosition(tx, ty - adjust, Floor, flying)
                     || world.isSolidPosition(tx, ty + adjust, Floor, flying);
            }

            if (solid)
            {
                if (canSlide)
                {
                    // A blocked diagonal keeps whichever single axis is open, testing X first. If
                    // the probe column at the current y is free, the move becomes purely
                    // horizontal; otherwise, if the probe row at the current x is free, it becomes
                    // purely vertical.
                    if (diagonal)
                    {
                        if (moveX != 0 && !world.isSolidPosition(tx, posY, Floor, flying))
                        {
                            moveY = 0;
                        }
                        else if (moveY != 0 && !world.isSolidPosition(posX, ty, Floor, flying))
                        {
                            moveX = 0;
                        }
                        else
                        {
                            canMove = false;
                        }
                    }
                    else
                    {
                        // A blocked straight move turns into a sideways nudge at half its speed
                        // toward the first free tile one unit away, trying left, right, down, then
                        // up. Moving up at 0.2 with the left side open becomes moveX -0.1.
                        const Single power = 0.5f;
                        if (moveX == 0 && !world.isSolidPosition(posX - 1f, ty, Floor, flying))
                        {
                            moveX = -(MathUtils.Abs(moveY) * power);
                            moveY = 0;
                        }
                        else if (moveX == 0 && !world.isSolidPosition(posX + 1f, ty, Floor, flying))
                        {
                            moveX = (MathUtils.Abs(moveY) * power);
                            moveY = 0;
                        }
                        else if (moveY == 0 && !world.isSolidPosition(tx, posY - 1f, Floor, flying))
                        {
                            moveY = -(MathUtils.Abs(moveX) * power);
                            moveX = 0;
                        }
                        else if (moveY == 0 && !world.isSolidPosition(tx, posY + 1f, Floor, flying))
                        {
                            moveY = (MathUtils.Abs(moveX) * power);
                            moveX = 0;
                        }
                        else
                        {
                            canMove = false;
                        }
                    }
                }
                else
                {
                    canMove = false;
                }
            }

            // The final offset is applied in one SetPosition call, so a refused move leaves both
            // the position and the grid untouched.
            if (canMove)
            {
                Single newX = posX + moveX;
                Single newY = posY + moveY;

                SetPosition(newX, newY);
            }


            return canMove;
        }

        #region Sprite Sheet

        public virtual int GetDamage()
        {
            return 0;
        }

        #endregion

        #region Misc

        public virtual bool IsFocable()
        {
            return true;
        }

        public virtual bool IsInvulnerable()
        {
            return true;
        }

        /// <summary>
        /// By default an entity is invulnerable and not collidable, so CheckEntitiesNear skips it
        /// unless a subclass overrides this.
        /// </summary>
        public virtual bool IsCollidable()
        {
            return false;
        }

        #endregion

        #region Interaction

        #region Radar

        public virtual Hue GetRadarHue()
        {
            return Hue.None;
        }

        #endregion

        public virtual bool IsInteractable()
        {
            return false;
        }

        public virtual string GetDescription()
        {
            return null;
        }

        public virtual string GetAction()
        {
            return null;
        }

        public virtual int Interact(WorldInteraction<TileKind, ActionKind> interaction)
        {
            return -1;
        }

        #endregion

        #region Update

        public override void Update(float deltaTime)
        {
            // Samples at most once per 0.12 seconds of game time, so the eight slots span roughly
            // the last second whatever the frame rate.
            if (Time.time - lastHistoric >= historicDelta)
            {
                lastHistoric = Time.time;
                // shift all
                for (int i = historic.Length - 1; i > 0; --i)
                {
                    historic[i] = historic[i - 1];
                }

                historic[0] = new Vector2(PositionX, PositionY);
            }
        }

        #endregion

        /// <summary>
        /// Searches a 4-unit circle around this entity for the nearest other collidable entity on
        /// the same floor that passes the optional filter. When none is found it returns false,
        /// with nearestDistance left at 9999.
        /// </summary>
        protected Boolean CheckEntitiesNear(SpatialGrid grid,
            out WorldEntity<TileKind, ActionKind> nearestEntity,
            out Single nearestDistance, Func<WorldEntity<TileKind, ActionKind>,
            Boolean> filter = null)
        {
            const Single chaseArea = 4f;

            WorldEntity<TileKind, ActionKind> nearest = null;
            Single bestDistance = 9999f;

            grid.IterateOnCircle<WorldEntity<TileKind, ActionKind>>(PositionX, PositionY, chaseArea, true, (entity) =>
            {
                if (entity == this || entity.IsCollidable() == false || entity.Floor != Floor)
                {
                    return SpatialIteration.Continue;
                }

                if (filter != null)
                {
                    if (filter(entity) == false)
                    {
                        return SpatialIteration.Continue;
                    }
                }

                Single dist = entity.DistanceToEntity(this);
                // Only a strictly smaller distance replaces the current best, so among equal
                // distances the first one visited is kept.
                if (nearest == null || dist < bestDistance)
                {
                    nearest = entity;
                    bestDistance = dist;
                }

                return SpatialIteration.Continue;
            });

            nearestEntity = nearest;
            nearestDistance = bestDistance;

            return nearestEntity != null;
        }
    }
}
