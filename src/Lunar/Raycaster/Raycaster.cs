/*
 * Builds a grid world from a wang tile map and a layout planner, then each frame casts one ray per
 * screen column to draw textured walls, floor and ceiling into a 320x240 render target.
 * Billboarded sprites follow, sorted far to near and clipped against a per-column depth buffer.
 * The constructor expands each wang tile into a 10x10 block of MapTile cells, picks textures and
 * light by room order, and places the player, exit, keycards and random props or enemies. Render
 * calls Update, which either draws the minimap or runs the ray pass, moves every sprite, removes
 * finished ones, draws the rest and uploads the pixels. Move, Strafe and Rotate change posX/posY
 * and the dir and plane vectors the ray pass reads, while the static fields carry game state to
 * the rest of the program.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Lunar.Graphics;
using Lunar.Tilemap;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.Core;

using UnityEngine;
using Lunar.Audio.Core;

namespace Lunar.Raycaster
{
	public class Raycaster
	{
		/// <summary>
		/// A world object drawn as a billboard. Raycaster.Update calls Move on it once per frame
		/// for its logic, then Render, which first calls Update to choose the tile and frame from
		/// animation time and viewing angle.
		/// </summary>
		[Serializable]
		public class Sprite
		{
			/// <summary>
			/// Kind drives behaviour. Enemy runs DoAI with multi-angle animations, Bullet moves and
			/// collides, and Explosive blows up when a mover hits it. Blast fades out on a timer,
			/// and Pickup is what Raycaster.Update reports in the static pickup field when the
			/// player stands within 0.25 of it.
			/// </summary>
			public enum Kind
			{
				Prop,
				Bullet,
				Enemy,
				Explosive,
				Blast,
				Pickup
			}

			/// <summary>
			/// Position in map cell units. The cell index is (int)x, (int)y, and spawned objects
			/// sit at cell centres such as 12.5.
			/// </summary>
			public float x;
			public float y;
			/// <summary>
			/// Direction of motion. Move scales it by speed and deltaTime, and when both parts are
			/// zero Move skips movement and collision entirely.
			/// </summary>
			public float dx;
			public float dy;
			/// <summary>
			/// When not None, Render replaces the hue of every opaque pixel with this one. Keycards
			/// get one hue per key order.
			/// </summary>
			public Hue hue = Hue.None;
			public SpriteLayer layer;
			public SpriteTile tile;
			public SpriteFrame frame;
			/// <summary>
			/// When true, Update picks one of 8 angle frames and animates at 12 frames per second.
			/// When false, Update stops working once a frame has been set.
			/// </summary>
			public bool multiAngle;
			/// <summary>
			/// Emissive sprites skip the light-level factor in CalculateFog, so only distance fog
			/// dims them.
			/// </summary>
			public bool emissive;
			public int animationFrames;
			/// <summary>
			/// Time.time when the current animation began. Frame indices count from here.
			/// </summary>
			public float animationTime;
			public bool loopAnimation;

			public Kind kind;
			public float speed = 1.0f;
			public float health = 1.0f;
			public LayoutKey key;

			/// <summary>
			/// Blast sprites time their frames and fade from this moment.
			/// </summary>
			private float spawnTime;
			/// <summary>
			/// Facing in degrees, kept within 0 to 360. It starts random and is added to the view
			/// angle to choose the angle frame.
			/// </summary>
			private float rotation;
			/// <summary>
			/// A mover whose next point comes within this distance of the sprite counts as hitting
			/// it. Enemies use 0.25.
			/// </summary>
			public float radius = 0.5f;
			public bool friendly;
			/// <summary>
			/// Spawn point. Bullets draw their trail from here to the current position.
			/// </summary>
			private Vector2 startPos;


			/// <summary>
			/// Sprite name without a suffix. Animation changes look up baseSprite plus _idle, _run,
			/// _shoot or _death.
			/// </summary>
			private string baseSprite;

			/// <summary>
			/// Set when a moving sprite hits something. After that Update does nothing, and Move
			/// only flags bullets for removal 0.3 seconds later.
			/// </summary>
			private bool dead;
			private float deadTime;
			/// <summary>
			/// Raycaster.Update deletes every sprite with this flag right after the move pass.
			/// </summary>
			public bool shouldRemove;
			/// <summary>
			/// Below 1, Render drops pixels through a Bayer 4x4 dither, so 0.5 shows about half of
			/// them.
			/// </summary>
			public float alpha = 1.0f;

			//used for tracking render progress, so that we can change tiles while objects are in motion w/o tearing
			private int framesRendered;

			/// <summary>
			/// True while the shoot animation plays. It blocks both turning and a new shot.
			/// </summary>
			private bool shooting;
			/// <summary>
			/// Time the last shot animation ended. The next shot needs at least one second after
			/// it.
			/// </summary>
			private float shootTime;
			private bool walking;
			private float walkTime;
			/// <summary>
			/// Target cell of the current wander.
			/// </summary>
			private int walkX;
			private int walkY;
			/// <summary>
			/// Current animation frame. DoAI reads it to detect the end of the shoot animation, so
			/// it is only as fresh as the last Update called from Render.
			/// </summary>
			private int spriteFrameID;
			/// <summary>
			/// Vertical screen shift in pixels at depth 1, divided by depth when drawn. Bullets use
			/// 32, which places them below the horizon.
			/// </summary>
			public float offset;

			/// <summary>
			/// Enemy sprites load baseSprite plus _idle with 21 frames. The layer is taken from the
			/// named sprite, and tile and frame start null so the first Update selects them.
			/// </summary>
			public Sprite(float x, float y, string spriteName, Kind kind = Kind.Prop, string layerName="base", bool multiAngle=false)
			{
				this.spawnTime = Time.time;
				this.baseSprite = spriteName;
				if (kind == Kind.Enemy)
				{
					spriteName += "_idle";
					animationFrames = 21;
				}

				startPos = new Vector2(x, y);

				this.x = x;
				this.y = y;
				this.dx = 0;
				this.dy = 0;
				this.rotation = UnityEngine.Random.Range(0, 360);

				this.kind = kind;

				this.loopAnimation = true;
				this.multiAngle = multiAngle;

				var obj = SpriteBank.Instance.FindSprite(spriteName);
				if (obj == null)
				{
					Debug.LogError("Could not find sprite: " + spriteName);
				}
				this.layer = obj.FindLayer(layerName);
				if (this.layer == null)
				{
					Debug.LogError("Could not find layer " + layerName + " in sprite: " + spriteName);
				}

				this.tile = null;
				this.frame = null;
			}

			/// <summary>
			/// Per-frame enemy logic with three cases. An enemy that is walking steps toward its
			/// target. An idle enemy 4 to 8 units from the player picks a nearby cell in its own
			/// room to walk to. Within 4 units it turns and fires.
			/// </summary>
			private void DoAI(Raycaster raycaster)
			{
				// A zero deltaTime, as when time is paused, or zero health stops all AI for this
				// frame.
				if (Time.deltaTime <= 0 || this.health <= 0)
				{
					return;
				}

				if (walking)
				{
					var dist = MathUtils.Distance(walkX, walkY, x, y);

					//we've hit target
					if (dist <= 1.0f)
					{
						// Arrival within one unit swaps back to the looping 21-frame idle
						// animation.
						var spriteObj = SpriteBank.Instance.FindSprite(baseSprite + "_idle");
						this.layer = spriteObj.FindLayer("base");
						animationFrames = 21;
						animationTime = Time.time;

						loopAnimation = true;
						walking = false;
					}
					else
					{
						//move to target
						var speed = 3 * Time.deltaTime;
						// Steps 3 units per second on each axis. Walking ends within 1 unit of the
						// target.
						if (walkX > x)
						{
							this.x+=speed;
						}
						else if(walkX < x)
						{
							this.x-=speed;
						}
						if(walkY > y)
						{
							this.y+=speed;
						}
						else if (walkY < y)
						{
							this.y-=speed;
						}
					}
					// Walking returns here, so the end-of-shoot check below runs only when not
					// walking.
					return;
				}
				else
				{
					// Straight-line distance from this enemy to the player.
					var dist = MathUtils.Distance(raycaster.posX, raycaster.posY, x, y);
					//chasing player
					if (dist > 4.0f)
					{
						// Beyond 8 units the enemy stays where it is. Between 4 and 8 it switches
						// to the 6-frame run loop and searches for a target.
						if (!walking && dist < 8)
						{
							var spriteObj = SpriteBank.Instance.FindSprite(baseSprite + "_run");
							this.layer = spriteObj.FindLayer("base");
							animationFrames = 6;
							animationTime = Time.time;
							loopAnimation = true;
							// Up to 100 tries. A target is accepted only if it differs from the
							// current cell, lies inside the map and belongs to the same room.
							// Integer Random.Range(-4, 4) yields -4 to 3, so from cell 12 a
							// horizontal try lands on 8 to 15. If every try fails, walking stays
							// false and the next frame searches again.
							int safety = 0;
							int mapX = (int)x;
							int mapY = (int)y;
							var curRoom = raycaster.worldMap[mapX, mapY].room;
							do
							{
								// An even roll moves the target along x, an odd roll along y.
								if (UnityEngine.Random.Range(0, 100) % 2 == 0)
								{
									walkX = mapX + UnityEngine.Random.Range(-4, 4);
									walkY = mapY;
								}
								else
								{
									walkX = mapX;
									walkY = mapY + UnityEngine.Random.Range(-4, 4);
								}

								//try to stay in the same room
								if ((walkX != mapX || walkY != mapY) && walkX >= 0 && walkY >= 0 && walkX < raycaster.mapWidth && walkY < raycaster.mapHeight && curRoom == raycaster.worldMap[walkX, walkY].room)
								{
									walking = true;
								}
								safety++;
							} while (!walking && safety < 100);
						}
					}
					else
					{
						// Within 4 units the angle compares the player's view direction, not the
						// player's position, with the enemy's rotation. For example, a view
						// direction of (-1,0) gives 180, rotation 0 keeps it at 180, and angle
						// becomes 0, so the enemy does not turn.
						var angleToDir = Mathf.Atan2(raycaster.dirY, raycaster.dirX) * Mathf.Rad2Deg;

						while (angleToDir < 0)
						{
							angleToDir += 360;
						}

						angleToDir += rotation;

						while (angleToDir >= 360)
						{
							angleToDir -= 360;
						}
						var angle = angleToDir - 180;

						var rotSpeed = 5.0f;

						// Turn rate is proportional to the error: 5 times the angle in degrees per
						// second, so an error of 30 turns at 150 degrees per second. Turning stops
						// inside 5 degrees and while shooting.
						if (Mathf.Abs(angle) > (5) && !shooting)
						{
							if (angle > 0)
							{
								rotSpeed *= angle;
								rotation -= rotSpeed * Time.deltaTime;
								if (rotation < 0)
								{
									rotation += 360;
								}
							}
							else
							{
								rotSpeed *= -angle;
								rotation += rotSpeed * Time.deltaTime;
								if (rotation > 360)
								{
									rotation -= 360;
								}
							}
						}
						// A shot needs more than a second since the last one ended and an error of
						// at most 15 degrees. Rotation then snaps to zero error, and the 7-frame
						// shoot animation plays once.
						if (Time.time - shootTime > 1 && !shooting && Mathf.Abs(angle) <= 15)
						{
							shooting = true;
							rotation -= angle;
							var spriteObj = SpriteBank.Instance.FindSprite(baseSprite + "_shoot");
							this.layer = spriteObj.FindLayer("base");
							animationFrames = 7;
							animationTime = Time.time;
							loopAnimation = false;

							float bulletX, bulletY;
							MathUtils.GetDirectionForAngle(Mathf.Deg2Rad * (rotation-180), 1, out bulletX, out bulletY);
							// The bullet travels along the reverse of the player's view direction,
							// at speed 8, as a non-friendly sprite.
							bulletX = -raycaster.dirX;
							bulletY = -raycaster.dirY;
							raycaster.SpawnBullet(x, y, bulletX, bulletY, 8, false);
						}
					}
				}
				// The shoot animation has reached its last frame, so the enemy returns to idle and
				// the one-second cooldown starts now.
				if (shooting && spriteFrameID >= (animationFrames - 1))
				{
					this.shootTime = Time.time;
					shooting = false;
					var spriteObj = SpriteBank.Instance.FindSprite(baseSprite + "_idle");
					this.layer = spriteObj.FindLayer("base");
					animationFrames = 21;
					animationTime = Time.time;
					loopAnimation = true;
				}
			}

			/// <summary>
			/// Zero health stops DoAI and lets a friendly hit pass without a second kill, though
			/// the body still blocks movers. The 16-frame death animation plays once and the static
			/// kill counter goes up. Thread.Sleep then blocks the calling thread for 20 ms.
			/// </summary>
			public void Kill()
			{
				health = 0;

				var spriteObj = SpriteBank.Instance.FindSprite(baseSprite + "_death");
				this.layer = spriteObj.FindLayer("base");
				animationFrames = 16;
				animationTime = Time.time;
				loopAnimation = false;

				kills++;
				Thread.Sleep(20);
			}

			/// <summary>
			/// One simulation step. Dead sprites only wait for bullet cleanup, enemies run their
			/// AI, and stationary sprites stop there. Moving sprites test their next point against
			/// the map bounds, walls, other sprites and then the player.
			/// </summary>
			public void Move(Raycaster raycaster)
			{
				if (dead)
				{
					if (kind ==  Kind.Bullet && Time.time - deadTime > 0.3f)
					{
						shouldRemove = true;
					}
					return;
				}

				if (this.kind == Kind.Enemy)
				{
					DoAI(raycaster);
				}
				if (dx == 0 && dy == 0)
				{
					return;
				}

				// Counts frames in motion. On the third one a bullet switches to tile 1.
				framesRendered++;
				if (framesRendered == 3 && kind == Kind.Bullet)
				{
					tile = layer.FindTile(1);
					frame = tile.FindFrame(0);
				}

				// Distance scale for this frame. A speed-8 bullet at 60 fps covers about 0.133
				// units per frame along a unit direction.
				var t = Time.deltaTime * speed;

				var nextX = x + (dx * t);
				var nextY = y + (dy * t);

				bool hit;


				// Leaving the map counts as a hit.
				if (nextX < 0 || nextY < 0 || nextX >= raycaster.mapWidth || nextY >= raycaster.mapHeight)
				{
					hit = true;
				}
				else
				{
					// Any non-zero wallID blocks, doors included.
					hit = raycaster.worldMap[(int)nextX, (int)nextY].wallID != 0;
				}

				var pingID = "sfx_ping";

				if (!hit)
				{
					Sprite block = null;
					// Bullets, blasts, dead or removed sprites and this sprite itself are ignored.
					// Every other sprite whose radius contains the next point causes a hit, though
					// only explosives and live enemies react beyond that.
					foreach (var s in raycaster.sprites)
					{
						if (s == this || s.dead || s.shouldRemove || s.kind == Kind.Bullet || s.kind == Kind.Blast)
						{
							continue;
						}
						var dist = MathUtils.Distance(nextX, nextY, s.x, s.y);
						if (dist <= s.radius)
						{
							//just gonna make enemies not friendly fire
							if (s.health > 0 && s.kind == Kind.Enemy && friendly)
							{
								// Only friendly movers kill enemies. A non-friendly one is still
								// stopped by an enemy.
								s.Kill();
								pingID = "sfx_kill";
							}
							else if (s.health > 0 && s.kind == Kind.Explosive)
							{
								// An explosive struck by any mover is removed and recorded. If
								// several are hit at once, only the last one explodes.
								s.shouldRemove = true;
								block = s;
							}
							hit = true;
						}
					}
					if (block != null)
					{
						// The explosion kills the player if within 0.5 units of the barrel, along
						// with every live enemy within 0.5, and leaves a Blast sprite at the
						// barrel's position.
						var dist = MathUtils.Distance(block.x, block.y, raycaster.posX, raycaster.posY);
						if (dist < 0.5f)
						{
							Raycaster.dead = true;
						}
						foreach (var s in raycaster.sprites)
						{
							if (s.kind == Kind.Enemy && s.health > 0)
							{
								dist = MathUtils.Distance(block.x, block.y, s.x, s.y);
								if (dist < 0.5f)
								{
									s.Kill();
								}
							}
						}

						raycaster.sprites.Add(new Sprite(block.x, block.y, "blast", Kind.Blast));

						pingID = "sfx_explosion";
					}

					// A non-friendly mover whose next point is within 0.25 of the player sets the
					// static dead flag. This is not a hit, so the mover keeps going.
					if (!friendly)
					{
						var dist = MathUtils.Distance(nextX, nextY, raycaster.posX, raycaster.posY);
						if (dist <= 0.25f)
						{
							Raycaster.dead = true;
						}
					}


				}

				// With no hit the sprite advances. On a hit it stops, is marked dead, shows tile 4
				// and plays the sound chosen above. An explosion overrides a kill because it is
				// assigned later.
				if (!hit)
				{
					this.x = nextX;
					this.y = nextY;
				}
				else
				{
					this.dx = 0;
					this.dy = 0;
					dead = true;
					deadTime = Time.time;
					tile = layer.FindTile(4);
					frame = tile.FindFrame(0);
					AudioManager.Instance.PlaySFX(pingID);
				}

			}

			/// <summary>
			/// Chooses tile and frame. Blasts run on their own timer, static single-angle sprites
			/// compute once, and multi-angle sprites pick an angle sector and an animation frame.
			/// </summary>
			public void Update(float spriteX, float spriteY, float dirX, float dirY)
			{
				if (dead)
				{
					return;
				}

				if (kind == Kind.Blast)
				{
					// Blast frames run at 20 per second. After frame 4 (0.25 s), alpha is 1 -
					// 3*(dt - 1), clamped to 1 until one second, then fading to 0 at about 1.33 s.
					// At dt = 1.2, alpha is 0.4 and the frame is (int)(0.4*3) = 1. Between 0.25
					// and 1 second the frame stays at 3.
					var dt = Time.time - spawnTime;
					spriteFrameID = (int)(dt * 20.0f);
					if (spriteFrameID > 4)
					{
						dt -= 1;
						var alpha = 1.0f - (dt * 3);
						if (alpha <= 0)
						{
							shouldRemove = true;
							return;
						}

						if (alpha > 1)
						{
							alpha = 1;
						}

						spriteFrameID = (int)(alpha * 3);
						this.alpha = alpha;
					}
					tile = layer.FindTile(spriteFrameID);
					frame = tile.FindFrame(0);
					return;
				}

				//check to see if this update is unnecessary
				if (!multiAngle && frame != null)
				{
					return;
				}

				int angleID = 0;
				if (multiAngle)
				{
					// The view angle plus rotation is wrapped into 0 to 360 and split into
					// 45-degree sectors. A view direction of (-1,0) is 180, and with rotation 100
					// that gives 280, sector 6.
					var angleToDir = Mathf.Atan2(dirY, dirX) * Mathf.Rad2Deg;

					while (angleToDir < 0)
					{
						angleToDir += 360;
					}

					angleToDir += rotation;

					while (angleToDir >= 360)
					{
						angleToDir -= 360;
					}
					angleID = (int)(angleToDir / 45) % 8;
					// Frames advance at 12 per second. Looping animations wrap around, and
					// one-shot animations hold their last frame, so 2 seconds into the 7-frame
					// shoot animation gives 24, held at 6.
					spriteFrameID = (int)((Time.time - animationTime) * 12.0f);
					if (loopAnimation)
					{
						spriteFrameID = spriteFrameID % animationFrames;
					}
					else if (spriteFrameID >= animationFrames)
					{
						spriteFrameID = animationFrames - 1;
					}
				}
				else
				{
					spriteFrameID = 0;
				}

				tile = layer.FindTile(spriteFrameID);
				frame = tile.FindFrame(angleID);
			}

			/// <summary>
			/// Draws a bullet's trail as 40 points, stepping t by 0.025 from (x1,y1) to (x2,y2).
			/// Each point is projected like a sprite and drawn red only when it is in front of the
			/// camera and nearer than the wall in its column. Alpha is interpolated along the trail
			/// and applied through a Bayer 8x8 dither.
			/// </summary>
			private void DrawLine(Raycaster raycaster, float invDet, float x1, float y1, float alpha1, float x2, float y2, float alpha2, float offset)
			{
				var screenMid = Raycaster.screenHeight / 2;
				SpritePixel pixel;
				pixel.hue = Hue.Red;
				pixel.shade = 4;
				pixel.opaque = true;
				pixel.mask = 0;

				float i = 0.025f; //subdivision increments
				float t = 0;

				while (t < 1)
				{
					float x = MathUtils.Lerp(x1, x2, t);
					float y = MathUtils.Lerp(y1, y2, t);
					float a = MathUtils.Lerp(alpha1, alpha2, t);
					x -= raycaster.posX;
					y -= raycaster.posY;
					// Same inverse camera transform as Render. transformY is depth, and
					// transformX/transformY gives the horizontal screen position.
					var transformX = invDet * (raycaster.dirY * x - raycaster.dirX * y);
					var transformY = invDet * (-raycaster.planeY * x + raycaster.planeX * y);
					var screenX = (int)((Raycaster.screenWidth / 2) * (1 + transformX / transformY));
					if (screenX > 0 && screenX < Raycaster.screenWidth && transformY < raycaster.ZBuffer[screenX] && transformY > 0)
					{
						var writeY = screenMid;
						var newOffset = (int)(offset / transformY);
						writeY += newOffset;
						if (a >= 1.0f || DitherUtils.ColorDither(DitherMode.Bayer8x8, screenX, writeY, a))
						{
							raycaster.WritePixel(screenX, writeY, screenX, writeY, pixel, 1);
						}
					}
					t += i;
				}
			}

			public void Render(Raycaster raycaster, float invDet)
			{
				// Projects the sprite into camera space and sizes it as a square of
				// screenHeight/depth pixels, so a sprite at depth 2 is 120 pixels tall. Each
				// screen column is then drawn only if the sprite is nearer than that column's wall
				// in ZBuffer.
				var spritePos = new Vector2(this.x, this.y);
				var sprX = spritePos.x - raycaster.posX;
				var sprY = spritePos.y - raycaster.posY;

				Update(sprX, sprY, raycaster.dirX, raycaster.dirY);

				if (this.kind == Kind.Bullet)
				{
					DrawLine(raycaster, invDet, startPos.x, startPos.y, 0, spritePos.x, spritePos.y, 1, this.offset);
				}

				var transformX = invDet * (raycaster.dirY * sprX - raycaster.dirX * sprY);
				var transformY = invDet * (-raycaster.planeY * sprX + raycaster.planeX * sprY);

				var spriteScreenX = (int)((Raycaster.screenWidth / 2) * (1 + transformX / transformY));

				// Vertical shift shrinks with depth: an offset of 32 at depth 2 moves the sprite
				// 16 pixels down.
				var vMove = (int)(this.offset / transformY);

				var sizeX = (Raycaster.screenHeight / transformY);
				var spriteWidth = (int)Mathf.Abs(sizeX);

				var sizeY = (Raycaster.screenHeight / transformY);
				var spriteHeight = (int)Mathf.Abs(sizeY);


				int mapX = (int)this.x;
				int mapY = (int)this.y;

				var drawStartX = -spriteWidth / 2 + spriteScreenX;
				var drawEndX = spriteWidth / 2 + spriteScreenX;


				// Trims the empty border of the tile using the frame's offsets. For example, with
				// a 64-wide tile, a frame at xofs 16 that is 32 wide, and a 128-pixel sprite,
				// xScale is 2 and 32 pixels are cut from each side.
				var xScale = (float)spriteWidth / (float)tile.Width;
				drawStartX += (int)(frame.xofs * xScale);
				drawEndX -= (int)((tile.Width - (frame.Width + frame.xofs))  * xScale);


				if (drawStartX < 0)
				{
					drawStartX = 0;
				}
				if (drawEndX >= Raycaster.screenWidth)
				{
					drawEndX = Raycaster.screenWidth - 1;
				}

				//vertical offset
				var drawStartY = -spriteHeight / 2 + Raycaster.screenHeight / 2 + vMove;
				var drawEndY = spriteHeight / 2 + Raycaster.screenHeight / 2 + vMove;
				var yScale = (float)spriteHeight / tile.Height;
				drawStartY += (int)(frame.yofs * yScale);
				drawEndY -= (int)((tile.Height - (frame.Height + frame.yofs)) * yScale);


				//sprite off the bottom
				if (drawStartY < 0)
				{
					drawStartY = 0;
				}
				//sprite off the top
				if (drawEndY >= Raycaster.screenHeight)
				{
					drawEndY = Raycaster.screenHeight - 1;
				}

				//draw vertical lines

				for (int stripe = drawStartX; stripe < drawEndX; stripe++)
				{
					// Maps the column back into tile coordinates with a 256 fixed-point scale,
					// measuring from the untrimmed left edge so the trimmed columns still line up
					// with the frame's pixels.
					var texX = (256 * (stripe - (-spriteWidth / 2 + spriteScreenX)) * tile.Width / spriteWidth) / 256;
					// Skips columns behind the camera, outside the screen, or hidden by a nearer
					// wall.
					if (transformY <= 0 || stripe <= 0 || stripe >= Raycaster.screenWidth || transformY >= raycaster.ZBuffer[stripe])
					{
						continue;
					}
					// The column's texture x is passed as both u and v to the light lookup.
					var fog = raycaster.CalculateFog(transformY, mapX, mapY, texX, texX, emissive);

					for (int y = drawStartY; y < drawEndY; y++)
					{
						//Iterate in place
						var d = (y - vMove) - Raycaster.screenHeight / 2 + spriteHeight * 0.5f;
						// texY counts rows from the sprite's untrimmed top, so a row halfway down
						// the sprite reads the tile's middle row.
						var texY = (int)(d * tile.Height / spriteHeight);

						var pixel = frame.GetPixelAt(texX, texY);

						// A dithered-out pixel is skipped before the opacity test.
						if (this.alpha < 1.0f && !DitherUtils.ColorDither(DitherMode.Bayer4x4, stripe, y, this.alpha))
						{
							continue;
						}

						if (pixel.opaque)
						{
							if (hue != Hue.None)
							{
								pixel.hue = hue;
							}

							// Fog is passed as the shade multiplier, so far or unlit sprites
							// darken by dithered shade steps.
							raycaster.WritePixel(stripe, y, texX, texY, pixel, fog);
						}
					}
				}
			}
		}

		/// <summary>
		/// Frames indexed by wang tile id. Each one's 10x10 pixel hues define the cells of a chunk
		/// in the constructor and the shapes on the minimap.
		/// </summary>
		private Lunar.Sprites.SpriteLayer wangLayer;
		[NonSerialized]
		public static LayoutRoom currentRoom;

		/// <summary>
		/// Set by enemy bullets and explosions near the player. This class only ever sets it to
		/// true.
		/// </summary>
		public static bool dead;

		public const int screenWidth = 320;
		public const int screenHeight = 240;
		public const float screenRatio = (float)screenWidth / (float)screenHeight;

		/// <summary>
		/// Off-screen target. Every draw goes through renderData, and UpdatePixels copies it into
		/// renderFrame once per frame.
		/// </summary>
		private SpriteFrame renderFrame;
		private SpriteData renderData;
		/// <summary>
		/// Camera shake in whole pixels, added to every WritePixel coordinate.
		/// </summary>
		private int shakeOfsX;
		private int shakeOfsY;

		/// <summary>
		/// When true, Update draws only the minimap instead of the 3D view.
		/// </summary>
		public static bool showMinimap;
		private WangEdgeMap wangMap;
		private LayoutPlanner planner;
		/// <summary>
		/// Rooms the player has entered. The minimap shows only these and the player's current
		/// chunk.
		/// </summary>
		private HashSet<LayoutRoom> visitedRooms = new HashSet<LayoutRoom>();
		/// <summary>
		/// The Pickup sprite within 0.25 of the player this frame, or null.
		/// </summary>
		public static Sprite pickup;

		/// <summary>
		/// Which grid line the ray crossed last. Y-side walls get half the brightness.
		/// </summary>
		public enum HitAxis
		{
			X,
			Y
		}

		/// <summary>
		/// One map cell. A wallID of 0 is open and DOORID marks a locked-room door, while other
		/// values are solid wall textures. Light, room and edge data are set once in the
		/// constructor.
		/// </summary>
		public struct MapTile
		{
			public int wallID;
			public int height;
			public SpriteFrame wallFrame;
			public SpriteFrame ceilFrame;
			public SpriteFrame floorFrame;
			public float lightLevel;
			public bool hasLight;
			public LayoutRoom room;
			public bool isEdge;
		}
		/// <summary>
		/// Texture units per map cell, used to turn floor positions into texture coordinates and
		/// light falloff.
		/// </summary>
		public const int tileSize = 64;

		/// <summary>
		/// Indexed [x, y] with sizes mapWidth by mapHeight.
		/// </summary>
		public MapTile[,] worldMap;

		public Palette.Layer paletteLayer;

		/// <summary>
		/// A sprite paired with its squared distance to the player, for sorting.
		/// </summary>
		public struct SpriteQueue
		{
			public Sprite sprite;
			public float distance;
		}

		/// <summary>
		/// Holds up to 999 entries. Each frame Update fills the first sprites.Count of them.
		/// </summary>
		private SpriteQueue[] spriteQueue;

		private List<Sprite> sprites = new List<Sprite>();

		/// <summary>
		/// Player position and camera. dir is the view direction and plane is perpendicular to it,
		/// and a plane length of 0.66 against a dir length of 1 gives a field of view of roughly 66
		/// degrees.
		/// </summary>
		public float posX = 22f;
		public float posY = 11.5f;
		public float dirX = -1f;
		public float dirY;
		public float planeX;
		public float planeY = 0.66f;

		/// <summary>
		/// Perpendicular wall distance per screen column. The ray pass writes it, and sprite and
		/// trail drawing read it for occlusion.
		/// </summary>
		private float[] ZBuffer = new float[screenWidth];

		private SpriteTile gunTile;
		private SpriteFrame gunFrame;

		private PlayerInstance playerInstance;

		public Raycaster(PlayerInstance playerInstance, WangEdgeMap wangMap, LayoutPlanner planner, uint seed)
		{
			this.playerInstance = playerInstance;
			this.wangMap = wangMap;
			this.planner = planner;
			// Each wang tile becomes a chunkSize x chunkSize block of map cells, 10 on a side.
			// Example: a 8x6 wang map gives an 80x60 world.
			var chunkSize = 10;

			mapWidth = wangMap.Width * chunkSize;
			mapHeight = wangMap.Height * chunkSize;

			this.renderFrame = SpriteBank.Instance.CreateRenderTarget(screenWidth, screenHeight);
			this.renderData = this.renderFrame.Data;
			this.worldMap = new MapTile[mapWidth, mapHeight];

			var gunSprite = SpriteBank.Instance.FindSprite("gun");
			gunTile = gunSprite.FindTile("base", 0);
			gunFrame = gunTile.FindFrame(0);

			var wangSprite = SpriteBank.Instance.FindSprite("wang");
			wangLayer = wangSprite.FindLayer("base");

			var tileSprite = SpriteBank.Instance.FindSprite("wall");

			// Capacity for the sort queue that Update fills each frame.
			spriteQueue = new SpriteQueue[999];

			// Decoration spawning stops once the list holds 300 sprites. The exit and keycards are
			// added regardless.
			var maxSprites = 300;
			var rand = new RandomGenerator(seed);

			for (int y = 0; y < wangMap.Height; y++)
			{
				for (int x = 0; x < wangMap.Width; x++)
				{
					var wangTile = wangMap.GetTileAt(x, y);
					// The wang frame whose pixels decide every cell of this 10x10 chunk.
					var tileType = wangLayer.FindFrame(wangTile.tileID, 0);

					// Cells outside any room get room null and order 0.
					var room = planner.FindRoomAt(new LayoutCoord(x, y));

					var roomOrder = room != null ? room.order : 0;

					// Floor id cycles through 5 to 7 every four room orders. Example: order 9
					// gives 5 + 2 = 7. Ceiling alternates between 6 and 7 every three orders.
					var floorID = 5 + ((roomOrder / 4) % 3);
					var ceilingID = 6 + ((roomOrder / 3) % 2);

					// Every ninth order (8, 17, ...) gets ceiling id 99, which GetNameFromID maps
					// to null. The floor pass samples the sky wherever ceilFrame is null. These
					// rooms spawn no lights or pillars.
					var emissiveRoom = roomOrder % 9 == 8;
					if (emissiveRoom)
					{
						ceilingID = 99; //stars
					}

					float roomLightOffset = 1.0f;

					// Orders where order % 11 == 5 get a quarter light level, unless they are also
					// emissive.
					var dark = roomOrder % 11 == 5;
					if (!emissiveRoom && dark)
					{
						roomLightOffset = 0.25f;
					}

					var hasEdge = false;
					// Despite its name, this only picks the second floor texture. Floors alternate
					// in a checkerboard between floorID and this id, which is 7 when order % 7 ==
					// 3.
					var wallID = roomOrder % 7 == 3 ? 7 : floorID;

					var mask = new List<ChunkKey>();

					for (int v = 0; v < chunkSize; v++)
					{
						for (int u = 0; u < chunkSize; u++)
						{
							var mapX = x * chunkSize + u;
							var mapY = y * chunkSize + v;


							var pixel = tileType.GetPixelAt(u, v);

							// Every pixel becomes wall 4 unless its hue says otherwise. Green
							// gives wall 1 to 3 by room order, with wall 9 on diagonal stripes
							// where (mapX + mapY) % 7 == 5. Only brown with a shade above 2 leaves
							// the cell open.
							var solidWall = 4;

							switch (pixel.hue)
							{
								case Hue.Green:
									solidWall = 1 + (roomOrder % 3);
									if ((mapX + mapY) % 7 == 5)
									{
										solidWall = 9;
									}
									// Once a green pixel appears, isEdge is true for that cell and
									// every later cell of the chunk in row order. Earlier cells
									// keep false.
									hasEdge = true;
									break;
								case Hue.Brown:
									if (pixel.shade > 2)
										solidWall = 0;
									break;
							}

							//mark locked room edge
							if (room != null && room.locked != null)
							{
								// Every cell on a locked room's chunk border, open or not, becomes
								// a door. Only UnlockRoom opens them again.
								if (u == 0 || v == 0 || u == (chunkSize - 1) || v == (chunkSize - 1))
								{
									solidWall = DOORID;
								}
							}
							
							//mark map edge
							if ((mapX == 0) || (mapY == 0) || (mapX == (mapWidth - 1)) || (mapY == (mapHeight - 1)))
							{
								// The outer ring of the map is always solid, locked-room doors included, which
								// keeps rays and movement inside the array.
								solidWall = 1;
							}


							worldMap[mapX, mapY].wallID = solidWall;

							// An open cell's wall frame comes from GetNameFromID(0), which returns
							// null. Rays never read it, because they stop only on non-zero walls.
							worldMap[mapX, mapY].wallFrame = tileSprite.FindFrame(GetNameFromID(solidWall), 0, 0);
							worldMap[mapX, mapY].floorFrame = tileSprite.FindFrame(GetNameFromID((mapX + mapY) % 2 == 0 ? floorID : wallID), 0, 0);
							worldMap[mapX, mapY].ceilFrame = tileSprite.FindFrame(GetNameFromID(ceilingID), 0, 0);
							worldMap[mapX, mapY].lightLevel = roomLightOffset;
							worldMap[mapX, mapY].room = room;
							worldMap[mapX, mapY].isEdge = hasEdge;

							// Open cells of this chunk, used as spawn spots for the player, exit,
							// keys and decorations.
							if (solidWall == 0)
							{
								mask.Add(new ChunkKey(mapX, mapY));
							}
						}
					}


					//spawn player
					if (room == planner.entrance)
					{
						// The player starts at a cell centre in the entrance room's chunk.
						var ck = rand.RandomItem(mask, true);
						posX = ck.X + 0.5f;
						posY = ck.Y + 0.5f;
					}

					//spawn exit
					if (room == planner.goal)
					{
						var ck = rand.RandomItem(mask, true);
						var exitX = (ck.X + 0.5f);
						var exitY = (ck.Y + 0.5f);
						Sprite exitSpr;
						exitSpr = new Sprite(exitX, exitY, "exit", Sprite.Kind.Pickup);
						sprites.Add(exitSpr);
					}

					//spawn key
					if (room != null && room.contains != null)
					{
						var ck = rand.RandomItem(mask, true);
						var keyX = (ck.X + 0.5f);
						var keyY = (ck.Y + 0.5f);
						var keySpr = new Sprite(keyX, keyY, "keycard", Sprite.Kind.Pickup);
						sprites.Add(keySpr);
						keySpr.key = room.contains;
						// Key orders 0 to 4 each get a hue. Any other order keeps Hue.None and the
						// sprite's own colours.
						switch (keySpr.key.order)
						{
							case 0: keySpr.hue = Hue.Green; break;
							case 1: keySpr.hue = Hue.Blue; break;
							case 2: keySpr.hue = Hue.Red; break;
							case 3: keySpr.hue = Hue.Cyan; break;
							case 4: keySpr.hue = Hue.Purple; break;
						}
					}

					//spawn decorations
					var spawns = rand.RandomInt(3, 13);
					while ((spawns > 0) && mask.Count > 0 && sprites.Count < maxSprites)
					{
						spawns--;
						var ck = rand.RandomItem(mask, true);
						var spriteID = rand.RandomInt(0, 10);
						var spriteX = (ck.X + 0.5f);
						var spriteY = (ck.Y + 0.5f);
						switch (spriteID)
						{
							case 1: //lit
								{
									if (!emissiveRoom)
									{
										var sprLight = new Sprite(spriteX, spriteY, "light", Sprite.Kind.Prop);
										sprLight.emissive = true;
										this.worldMap[ck.X, ck.Y].hasLight = true;
										sprites.Add(sprLight);
									}
									break;
								}
							case 2: //explosive
								{
									sprites.Add(new Sprite(spriteX, spriteY, "barrel", Sprite.Kind.Explosive));
									break;
								}
							case 3: //pillar
								{
									if (!emissiveRoom)
									{
										sprites.Add(new Sprite(spriteX, spriteY, "pillar", Sprite.Kind.Prop));
									}
									break;
								}
							case 4: //enemy
								{
									// Enemies never appear in the entrance, the goal, or a room
									// whose previous room is the entrance. The ?. keeps a null
									// room from throwing.
									if (room != planner.entrance && room != planner.goal && room?.previous != planner.entrance)
									{
										// Spawn coordinates end in .5, so the two modulo results
										// differ exactly when the cell's x and y have different
										// parity. That parity picks the male or female sprite.
										var spr = new Sprite(spriteX, spriteY, (spriteX % 2) != (spriteY % 2) ? "male": "female", Sprite.Kind.Enemy, "base", true);
										spr.radius = 0.25f;
										sprites.Add(spr);
									}
									break;
								}
						}
					}
				}
			}

			// Sky faces stored in the index order that convert_xyz_to_cube_uv returns.
			skyFrames = new SpriteFrame[6];

			var skyObj = SpriteBank.Instance.FindSprite("sky");

			skyFrames[0] = skyObj.FindFrame("right",0,0);
			skyFrames[1] = skyObj.FindFrame("left", 0, 0);
			skyFrames[2] = skyObj.FindFrame("up", 0, 0);
			skyFrames[3] = skyObj.FindFrame("down", 0, 0);
			skyFrames[4] = skyObj.FindFrame("front", 0, 0);
			skyFrames[5] = skyObj.FindFrame("back", 0, 0);
		}

		/// <summary>
		/// Sets wallID to 0 on every door cell of the room, opening its doors. Frames are left as
		/// they were.
		/// </summary>
		public void UnlockRoom(LayoutRoom lockedRoom)
		{
			for (int y = 0; y < this.mapHeight; y++)
			{
				for (int x = 0; x < this.mapWidth; x++)
				{
					if (this.worldMap[x, y].room == lockedRoom && this.worldMap[x, y].wallID == DOORID)
					{
						this.worldMap[x, y].wallID = 0;
					}
				}
			}
		}

		/// <summary>
		/// Maps texture ids to frame names in the wall sprite. Ids with no case, such as 0, 8 or
		/// 99, return null.
		/// </summary>
		private string GetNameFromID(int id)
		{
			switch (id)
			{
				case 1: return "redbrick";
				case 2: return "conveyor";
				case 3: return "wood";
				case 4: return "bluestone";
				case 5: return "colorstone";
				case 6: return "gridblock";
				case 7: return "gridvent";
				case 9: return "eagle";
				case DOORID: return "metaldoor";
				default: return null;
			}
		}

		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp;
			temp = lhs;
			lhs = rhs;
			rhs = temp;
		}

		private void combSort()
		{
			// Comb sort of spriteQueue by squared distance, farthest first, so nearer sprites
			// overwrite farther ones. The gap shrinks by 10/13 each pass and skips 9
			// and 10. Example for 20 sprites: gaps 15, 11, 8, 6, 4, 3, 2, 1. Passes continue at
			// gap 1 until one makes no swap.
			var am = sprites.Count;
			var gap = am;
			bool swapped = false;

			while (gap > 1 || swapped)
			{
				gap = (gap * 10) / 13;
				if (gap == 9 || gap == 10)
				{
					gap = 11;
				}
				if (gap < 1)
					gap = 1;
				swapped = false;

				for (int i = 0; i < am - gap; i++)
				{
					int j = i + gap;
					//this comparison is funny
					if (spriteQueue[i].distance < spriteQueue[j].distance)
					{
						var tmp = spriteQueue[i];
						spriteQueue[i] = spriteQueue[j];
						spriteQueue[j] = tmp;
						swapped = true;
					}
				}
			}
		}

		/// <summary>
		/// Per-channel overlay blend: multiply when A is below 0.5, screen otherwise. A = 0.25 with
		/// B = 0.5 gives 0.25, and A = 0.75 with B = 0.5 gives 0.75.
		/// </summary>
		private float Overlay(float A, float B)
		{
			float n;
			if (A < 0.5f)
			{
				n = 2 * A * B;
			}
			else
			{
				n = 1 - 2 * (1 - A) * (1 - B);
			}
			return n;
		}

		private Color ColorOverlay(Color A, Color B)
		{
			return new Color(Overlay(A.r, B.r), Overlay(A.g, B.g), Overlay(A.b, B.b), A.a);
		}

		private SpriteFrame[] skyFrames;

		/// <summary>
		/// Picks a cube face from the ray direction in the ground plane. With y at 0, a non-zero
		/// direction lands on one of the four side faces. The face's u is used, while v is replaced
		/// by the screen row fraction, so row 120 reads halfway down the face.
		/// </summary>
		private SpritePixel SampleSky(float rayDirX, float rayDirY, float y)
		{
			int index;
			float u;
			float v;

			var rayDir = new Vector3(rayDirX, 0, rayDirY);
			rayDir.Normalize();

			convert_xyz_to_cube_uv(rayDir.x, rayDir.y, rayDir.z, out index, out u, out v);

			v = y / Raycaster.screenHeight;

			var frame = skyFrames[index];

			var u1 = (int)(u * frame.Width);
			var v1 = (int)(v * frame.Height);

			return frame.GetPixelAt(u1, v1);
		}

		/// <summary>
		/// Returns a shade multiplier from 0 to 1. It is full up to distance 3 and falls linearly
		/// to 0 at 11, so distance 7 gives 1 - 4/8 = 0.5. For non-emissive surfaces it is also
		/// scaled by the cell's light level, raised toward 1 near a light in the surrounding 3x3
		/// cells. floorX and floorY must lie inside the map, since the cell's lightLevel is read
		/// directly.
		/// </summary>
		private float CalculateFog(float dist, int floorX, int floorY, float u, float v, bool emissive)
		{
			var fog = 3.0f; //start fogging here
			float fogRatio;
			if (dist < fog)
			{
				fogRatio = 1.0f;
			}
			else
			{
				dist -= fog;
				fogRatio = (1.0f - Mathf.Min(1.0f, Mathf.Abs(dist / 8.0f)));
			}

			if (!emissive)
			{
				float tileLight;

				int dx = 0;
				int dy = 0;
				bool gotLight = false;


				// The break below leaves only the inner loop, so a light found in a later row
				// replaces one found earlier.
				for (int y = -1; y <= 1; y++)
				{
					var cy = floorY + y;

					if (cy >= mapHeight)
					{
						break;
					}

					if (cy < 0)
					{
						continue;
					}

					for (int x = -1; x <= 1; x++)
					{
						var cx = floorX + x;

						if (cx >= mapWidth)
						{
							break;
						}

						if (cx < 0)
						{
							continue;
						}

						if (worldMap[cx, cy].hasLight)
						{
							dx = x;
							dy = y;
							gotLight = true;
							break;
						}
					}
				}

				var levelLight = worldMap[floorX, floorY].lightLevel;

				if (gotLight)
				{
					// u and v are shifted into the light cell's frame and scaled to cells, then
					// centred. A point at texture (32,32) in the lit cell itself gives distance 0
					// and full light, and one cell away the bonus reaches 0.
					u -= tileSize * dx;
					v -= tileSize * dy;

					u /= tileSize;
					v /= tileSize;

					u -= 0.5f;
					v -= 0.5f;

					//squeeze it a bit
					tileLight = (1.0f - Mathf.Min(1.0f, Mathf.Sqrt((u * u) + (v * v)) * 1.0f));

					tileLight = Mathf.Lerp(levelLight, 1.0f, tileLight);
				}
				else
				{
					tileLight = levelLight;
				}

				fogRatio *= tileLight;
			}

			return fogRatio;
		}

		/// <summary>
		/// Unsigned angle in radians, from 0 to pi, via the arccosine of the dot product of the
		/// normalised vectors.
		/// </summary>
		public static float Angle(Vector2 from, Vector2 to)
		{
			return Mathf.Acos(Vector2.Dot(from.normalized, to.normalized));
		}

		private float SignedAngle(Vector2 a, Vector2 b)
		{
			var angle = Vector3.Angle(a, b);
			var sign = Mathf.Sign(Vector3.Cross(a, b).y);
			return angle * sign;
		}

		/// <summary>
		/// Standard cube mapping. The face is picked by the dominant axis, with ties going to the
		/// earlier branch (x, then y, then z). The other two components are divided by that axis
		/// and mapped from -1..1 into 0..1, and u is mirrored at the end. For (1,0,0) this gives
		/// face 0 with u = v = 0.5.
		/// </summary>
		private void convert_xyz_to_cube_uv(float x, float y, float z, out int index, out float u, out float v)
		{
			float absX = Mathf.Abs(x);
			float absY = Mathf.Abs(y);
			float absZ = Mathf.Abs(z);

			var isXPositive = x > 0;
			var isYPositive = y > 0;
			var isZPositive = z > 0;

			float maxAxis;
			float uc;
			float vc;

			// POSITIVE X
			if (isXPositive && absX >= absY && absX >= absZ)
			{
				maxAxis = absX;
				uc = -z;
				vc = y;
				index = 0;
			}
			// NEGATIVE X
			else if (!isXPositive && absX >= absY && absX >= absZ)
			{
				maxAxis = absX;
				uc = z;
				vc = y;
				index = 1;
			}
			// POSITIVE Y
			else if (isYPositive && absY >= absX && absY >= absZ)
			{
				maxAxis = absY;
				uc = x;
				vc = -z;
				index = 2;
			}
			// NEGATIVE Y
			else if (!isYPositive && absY >= absX && absY >= absZ)
			{
				maxAxis = absY;
				uc = x;
				vc = z;
				index = 3;
			}
			// POSITIVE Z
			else if (isZPositive && absZ >= absX && absZ >= absY)
			{
				maxAxis = absZ;
				uc = x;
				vc = y;
				index = 4;
			}
			// NEGATIVE Z
			else
			{
				maxAxis = absZ;
				uc = -x;
				vc = y;
				index = 5;
			}

			u = 0.5f * (uc / maxAxis + 1.0f);
			v = 0.5f * (vc / maxAxis + 1.0f);
			u = 1 - u;
		}

		/// <summary>
		/// Applies shake, then writes one pixel. It returns true when the pixel lands off-screen,
		/// which lets the line drawer stop early. The fogged shade is dithered between its two
		/// nearest integers: shade 4 times fog 0.6 gives 2.4, written as 3 where the Cluster4x4
		/// pattern at (u,v) passes 0.4, otherwise 2. Keying the dither on texture coordinates keeps
		/// the pattern fixed to surfaces.
		/// </summary>
		private bool WritePixel(int x, int y, int u, int v, SpritePixel pixel, float shade)
		{
			x += shakeOfsX;
			y += shakeOfsY;

			if (y < 0 || y >= Raycaster.screenHeight || x < 0 || x >= Raycaster.screenWidth)
			{
				return true;
			}

			var shadeBlend = pixel.shade * shade; //fog
			var min = (int)shadeBlend;
			var max = min + 1;
			var frac = shadeBlend.Frac();

			if (DitherUtils.ColorDither(DitherMode.Cluster4x4, u, v, frac))
			{
				pixel.shade = (byte)(max);
			}
			else
			{
				pixel.shade = (byte)(min);
			}

			int idx = (y * Raycaster.screenWidth) + x;

			renderData.WritePixel(idx, pixel);

			return false;
		}

		/// <summary>
		/// doRender is always true at this point, so every call redraws the view. The result goes
		/// onto the canvas as one screen-space piece at order layer -400.
		/// </summary>
		public void Render(GraphicCanvas canvas)
		{
			var doRender = true;
			if (doRender)
			{
				doRender = false;
				this.Update();
			}

			var spritePiece = SpritePiece.Allocate();

			spritePiece.SetFrame(renderFrame);
			spritePiece.offsetX = 0;
			spritePiece.offsetY = 0;
			spritePiece.coordMode = CoordKind.Screen;
			spritePiece.paletteLayer = paletteLayer;
			spritePiece.orderLayer = -400;

			canvas.Add(spritePiece);
		}

		void Update()
		{
			// The minimap mode fills the screen pink, draws the map and returns, skipping shake,
			// room tracking and sprites.
			if (showMinimap)
			{
				//clear screen
				SpritePixel clearPixel;
				clearPixel.hue = Hue.Pink;
				clearPixel.shade = 2;
				clearPixel.mask = 0;
				clearPixel.opaque = true;
				for (int i = 0, amt = screenWidth * screenHeight; i < amt; i++)
				{
					renderData.WritePixel(i, clearPixel);
				}
				this.RenderMiniMap();
				renderData.UpdatePixels(renderFrame);
				return;
			}
			var camera = playerInstance.Camera;
			//screen shake values
			shakeOfsX = (int)(camera.ShakeDir.x);
			shakeOfsY = (int)(camera.ShakeDir.y);

			if (posX >= 0 && posY >= 0 && posX < (this.mapWidth) && posY < (this.mapHeight))
			{
				var prevRoom = Raycaster.currentRoom;
				currentRoom = this.worldMap[(int)(posX), (int)(posY)].room;

				// The static currentRoom starts null, so the first frame inside the map records
				// the starting room.
				if (prevRoom != currentRoom)
				{
					visitedRooms.Add(currentRoom);
				}
			}

			pickup = null;

			// The first Pickup in list order within 0.25 of the player wins.
			foreach (var sprite in this.sprites)
			{
				if (sprite.kind != Sprite.Kind.Pickup)
				{
					continue;
				}
				var dist = MathUtils.Distance(this.posX, this.posY, sprite.x, sprite.y);
				if (dist < 0.25f)
				{
					pickup = sprite;
					break;
				}
			}

			//FLOOR CASTING
			for (int x = 0; x < Raycaster.screenWidth; x++)
			{
				// camX runs from -1 at the left column to just under 1 at the right, sweeping the
				// ray across the camera plane.
				var camX = ((2 * x) / (float)(Raycaster.screenWidth)) - 1; //x-coordinate in camera space
				var rayPosX = this.posX;
				var rayPosY = this.posY;
				var rayDirX = this.dirX + this.planeX * camX;
				var rayDirY = this.dirY + this.planeY * camX;
				var mapX = (int)(rayPosX);
				var mapY = (int)(rayPosY);

				float sideDistX;
				float sideDistY;

				// Ray length between successive x or y grid lines. A direction of (1,1) gives the
				// square root of 2 for both. A zero component makes the division infinite, so that
				// axis never wins the comparison.
				var tDeltaX = Mathf.Sqrt(1 + ((rayDirY * rayDirY) / (rayDirX * rayDirX)));
				var tDeltaY = Mathf.Sqrt(1 + ((rayDirX * rayDirX) / (rayDirY * rayDirY)));
				float perpWallDist;

				int stepX;
				int stepY;

				var hitType = HitAxis.X;

				SpriteFrame wallSprite = null;

				//calculate initial stepping distance
				if (rayDirX < 0)
				{
					stepX = -1;
					sideDistX = (rayPosX - mapX) * tDeltaX;
				}
				else
				{
					stepX = 1;
					sideDistX = (mapX + 1.0f - rayPosX) * tDeltaX;
				}

				if (rayDirY < 0)
				{
					stepY = -1;
					sideDistY = (rayPosY - mapY) * tDeltaY;
				}
				else
				{
					stepY = 1;
					sideDistY = (mapY + 1.0f - rayPosY) * tDeltaY;
				}

				// Steps cell by cell through the grid and stops at the first non-zero wallID,
				// doors included.
				while (true)
				{
					//jump to next map square, either in x direction, or in y direction
					if (sideDistX < sideDistY)
					{
						sideDistX += tDeltaX;
						mapX += stepX;
						hitType = HitAxis.X;
					}
					else
					{
						sideDistY += tDeltaY;
						mapY += stepY;
						hitType = HitAxis.Y;
					}

					//Check if ray has hit a wall
					if (mapX < 0 || mapY < 0 || mapX >= mapWidth || mapY >= mapHeight)
					{
						var tile = this.worldMap[0, 0];
						wallSprite = tile.wallFrame;
						break;
					}
					else
					{
						var tile = this.worldMap[mapX, mapY];
						if (tile.wallID > 0)
						{
							wallSprite = tile.wallFrame;
							break;
						}
					}
				}
				// Perpendicular distance to the wall plane, which avoids fisheye warping. (1 -
				// step)/2 adds one when stepping negatively: from x 2.5 with direction -1, hitting
				// cell 0 gives (0 - 2.5 + 1)/-1 = 1.5.
				if (hitType == HitAxis.X)
				{
					perpWallDist = (mapX - rayPosX + (1 - stepX) / 2) / rayDirX;
				}
				else
				{
					perpWallDist = (mapY - rayPosY + (1 - stepY) / 2) / rayDirY;
				}

				//Calculate height of line to draw on screen
				var lineHeight = (int)(Raycaster.screenHeight / perpWallDist);

				//calculate lowest and highest pixel to fill in the wall
				int drawStart = -lineHeight + Raycaster.screenHeight;
				drawStart = drawStart / 2;
				if (drawStart < 0)
				{
					drawStart = 0;
				}
				int drawEnd = lineHeight + Raycaster.screenHeight;
				drawEnd = drawEnd / 2;
				if (drawEnd >= Raycaster.screenHeight)
				{
					drawEnd = Raycaster.screenHeight;
				}

				int oldDrawEnd = drawEnd;

				//calculate where the wall was hit
				float wallX;

				// wallX becomes the 0 to 1 fraction along the wall face where the ray struck.
				if (hitType == HitAxis.X)
				{
					wallX = rayPosY + perpWallDist * rayDirY;
				}
				else
				{
					wallX = rayPosX + perpWallDist * rayDirX;
				}
				wallX -= Mathf.Floor(wallX);

				//x coordinate on the texture
				var texX = (int)(wallX * wallSprite.Width);

				//swap texture if flipped
				if (hitType == HitAxis.X && rayDirX > 0)
				{
					texX = (wallSprite.Width - texX) - 1;
				}

				if (hitType == HitAxis.Y && rayDirY < 0)
				{
					texX = (wallSprite.Width - texX) - 1;
				}

				//draw wall
				for (int y = drawStart; y < drawEnd; y++)
				{

					// Iterate in place
					var d = y - Raycaster.screenHeight * 0.5f + lineHeight * 0.5f;
					// texY is offset by half the wall height, so walls taller than the screen
					// start partway into the texture. With lineHeight 480, row 0 reads row H/4.
					var texY = (int)(Mathf.Abs((d * wallSprite.Height / lineHeight)));

					SpritePixel pixel;
					if (wallSprite != null)
					{
						pixel = wallSprite.GetPixelAt(texX, texY);
					}
					else
					{
						//if we're looking up or down, draw skybox texture
						pixel = SampleSky(rayDirX, rayDirY, y);
					}

					var fog = this.CalculateFog(perpWallDist, mapX, mapY, texX, texY, false);
					// Y-side walls get half the fog multiplier, which shades faces by orientation.
					if (hitType == HitAxis.Y)
						fog *= 0.5f;

					WritePixel(x, y, texX, texY, pixel, fog);
				}
				drawEnd = oldDrawEnd;

				// Stored for sprite occlusion in this column.
				ZBuffer[x] = perpWallDist;

				float floorX, floorY; //different for each axis

				// The floor point at the foot of the wall hit, placed on the cell edge facing the
				// player.
				if (hitType == HitAxis.X)
				{
					if (rayDirX > 0)
					{
						floorX = mapX;
					}
					else
					{
						floorX = mapX + 1.0f;
					}
					floorY = mapY + wallX;
				}
				else
				{
					if (rayDirY > 0)
					{
						floorX = mapX + wallX;
						floorY = mapY;
					}
					else
					{
						floorX = mapX + wallX;
						floorY = mapY + 1.0f;
					}
				}

				var distWall = perpWallDist;
				var distPlayer = 0.0f;

				//a little modded dda

				for (int y = drawEnd; y < Raycaster.screenHeight; y++)
				{
					// Distance of this screen row's floor point, from screenHeight/(2y -
					// screenHeight). Example: y = 180 gives 240/120 = 2. y starts at drawEnd,
					// which is at least half the screen height, so the divisor is never negative.
					var currentDist = Raycaster.screenHeight / (2.0f * y - Raycaster.screenHeight);
					// Fraction of the way from the player to the wall's floor point. With
					// currentDist 2 and the wall at 4, the floor sample is taken halfway.
					var weight = (currentDist - distPlayer) / (distWall - distPlayer);

					var currentFloorX = Mathf.Lerp(this.posX, floorX, weight);
					var currentFloorY = Mathf.Lerp(this.posY, floorY, weight);

					mapX = (int)(currentFloorX);
					mapY = (int)(currentFloorY);

					var tile = this.worldMap[mapX, mapY];
					var floorFrame = tile.floorFrame;
					var ceilFrame = tile.ceilFrame;

					int floorTexX, floorTexY;

					if (floorFrame != null)
					{
						// The cell's fractional position scaled to 64 texture units. An x of 3.25
						// gives 208, which becomes 16 on a 64-wide frame.
						floorTexX = (int)(currentFloorX * tileSize) % floorFrame.Width;
						floorTexY = (int)(currentFloorY * tileSize) % floorFrame.Height;
					}
					else
					{
						floorTexX = 0;
						floorTexY = 0;
					}

					// Row distance reused as the fog distance for both the floor and the mirrored
					// ceiling pixel.
					perpWallDist = currentDist - distPlayer;

					var fog = this.CalculateFog(perpWallDist, mapX, mapY, floorTexX, floorTexY, false);

					var half = ((mapX + mapY) % 2) == 0;

					SpritePixel floorPixel;
					if (floorFrame != null)
					{
						floorPixel = floorFrame.GetPixelAt(floorTexX, floorTexY);
					}
					else
					{
						//if we're looking up or down, draw skybox texture
						floorPixel = SampleSky(rayDirX, rayDirY, y);
					}
					//floor
					this.WritePixel(x, y, floorTexX, floorTexY, floorPixel, fog);

					// The ceiling reuses the floor texture coordinates, mirrored to row
					// screenHeight - 1 - y, so each column's floor and ceiling are filled by one
					// loop. An odd wall height leaves one more floor row than ceiling rows: the
					// last mirrored row is the wall's top row, which keeps the wall.
					SpritePixel ceilPixel;
					if (ceilFrame != null)
					{
						ceilPixel = ceilFrame.GetPixelAt(floorTexX, floorTexY);
					}
					else
					{
						//if we're looking up or down, draw skybox texture
						ceilPixel = SampleSky(rayDirX, rayDirY, Raycaster.screenHeight - 1 - y);
					}
					//ceil
					if (Raycaster.screenHeight - 1 - y < drawStart)
						this.WritePixel(x, Raycaster.screenHeight - 1 - y, floorTexX, floorTexY, ceilPixel, fog);
				}
			}

			//move sprites and remove finished ones
			bool anyRemove = false;
			// Loops by index and re-reads Count, so blasts and bullets added during Move also move
			// in this same frame.
			for (int i = 0; i < sprites.Count; i++)
			{
				var spr = sprites[i];
				spr.Move(this);
				if (spr.shouldRemove)
				{
					anyRemove = true;
				}
			}

			if (anyRemove)
			{
				sprites.RemoveAll((s) => { return s.shouldRemove; });
			}
			// Queue entries hold squared distances, which sort the same as true distances without
			// a square root.
			for (int i = 0; i < sprites.Count; i++)
			{
				var sprite = sprites[i];
				spriteQueue[i].sprite = sprite;
				spriteQueue[i].distance = ((this.posX - sprite.x) * (this.posX - sprite.x) + (this.posY - sprite.y) * (this.posY - sprite.y));
			}
			combSort();

			// Inverse determinant of the camera matrix made of plane and dir. With dir (-1,0) and
			// plane (0,0.66) the determinant is 0.66, giving about 1.515.
			var invDet = 1.0f / (this.planeX * this.dirY - this.dirX * this.planeY); //required for correct matrix multiplication
			for (int i = 0; i < sprites.Count; i++)
			{
				var entry = this.spriteQueue[i];
				var spr = entry.sprite;
				// Sprites are drawn far to near, so nearer pixels overwrite farther ones.
				spr.Render(this, invDet);
			}
			renderData.UpdatePixels(renderFrame);
		}

		/// <summary>
		/// Draws every visited room's chunk at 2 pixels per cell, plus the player's own chunk in
		/// red, then centres the whole map on screen. An 8x6 wang map becomes 160x120 pixels at
		/// offset (80,60). The player cross is shown only while sin(4t) is positive, about half of
		/// each 1.57-second cycle.
		/// </summary>
		private void RenderMiniMap()
		{
			var chunkSize = 10;

			var mapScale = 2;

			var minX = (screenWidth - (wangMap.Width * chunkSize * mapScale)) / 2;
			var minY = (screenHeight - (wangMap.Height * chunkSize * mapScale)) / 2;

			var px = (int)(posX / chunkSize);
			var py = (int)(posY / chunkSize);


			for (int y = 0; y < wangMap.Height; y++)
			{
				for (int x = 0; x < wangMap.Width; x++)
				{
					var wangTile = wangMap.GetTileAt(x, y);

					var tileID = wangTile.tileID;

					// Tile id 0 draws nothing.
					if (tileID > 0)
					{
						Hue hue;
						if (x == px && y == py)
						{
							hue = Hue.Red;
						}
						else
						{
							var room = planner.FindRoomAt(new LayoutCoord(x, y), true);
							if (!visitedRooms.Contains(room))
							{
								continue;
							}
							hue = Hue.Gray;
						}
						
						DrawMiniMapRoom(minX + (x * chunkSize * mapScale), minY + (y * chunkSize * mapScale), chunkSize, mapScale, tileID, hue);
					}
				}
			}


			//draw player
			var playerPosX = (int)(minX + posX * mapScale);
			var playerPosY = (int)(minY + posY * mapScale);
			const int playerSize = 3;

			//flashing effect
			if ((Mathf.Sin(Time.unscaledTime * 4.0f) > 0.0f))
			{
				SpritePixel clearPixel;
				clearPixel.hue = Hue.Red;
				clearPixel.shade = 4;
				clearPixel.mask = 0;
				clearPixel.opaque = true;

				//no drawing lines one pixel at a time y'all its a processing nightmare
				WritePixel(playerPosX - 1, playerPosY, 0, 0, clearPixel, 1);
				WritePixel(playerPosX + 1, playerPosY, 0, 0, clearPixel, 1);
				WritePixel(playerPosX, playerPosY - 1, 0, 0, clearPixel, 1);
				WritePixel(playerPosX, playerPosY + 1, 0, 0, clearPixel, 1);
			}
		}

		/// <summary>
		/// Draws one chunk from its wang frame. Only pixels with a shade above 1 are drawn,
		/// recoloured to the room hue, and non-green pixels lose one shade so green wall outlines
		/// stand out. Each cell becomes a mapScale by mapScale block.
		/// </summary>
		private void DrawMiniMapRoom(int x, int y, int chunkSize, int mapScale, int tileID, Hue roomHue)
		{
			var tileType = this.wangLayer.FindFrame(tileID, 0);

			if (tileType == null)
			{
				return;
			}

			for (int v = 0; v < chunkSize; v++)
			{
				for (int u = 0; u < chunkSize; u++)
				{
					var pixel = tileType.GetPixelAt(u, v);

					if (pixel.shade > 1)
					{
						if (pixel.hue != Hue.Green)
						{
							pixel.shade--;
						}
						pixel.hue = roomHue;
					}
					else
					{
						continue;
					}

					for (int k = 0; k < mapScale; k++)
					{
						for (int j = 0; j < mapScale; j++)
						{
							this.WritePixel(x + (u * mapScale) + j, y + (v * mapScale) + k, u, v, pixel, 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Bresenham-style line in screen-centre coordinates, so (0,0) to (10,0) runs from pixel
		/// 160,120 to 170,120. After the swap, min holds the longer span and max the shorter one.
		/// Drawing ends at the first off-screen pixel.
		/// </summary>
		public void DrawLine(int x1, int y1, int x2, int y2, SpritePixel c)
		{
			const int startScreenWidth = screenWidth / 2;
			const int startScreenHeight = screenHeight / 2;
			x1 = x1 + startScreenWidth;
			y1 = y1 + startScreenHeight;
			x2 = x2 + startScreenWidth;
			y2 = y2 + startScreenHeight;

			int dx = x2 - x1;
			int dy = y2 - y1;
			int dx1 = 0;
			int dy1 = 0;
			int px = 0;
			int py = 0;
			int xe = 0;
			int i = 0;


			if (dx < 0)
			{
				dx1 = -1;
			}
			else if (dx > 0)
			{
				dx1 = 1;
			}

			if (dy < 0)
			{
				dy1 = -1;
			}
			else if (dy > 0)
			{
				dy1 = 1;
			}

			if (dx < 0)
			{
				px = -1;
			}
			else if (dx > 0)
			{
				px = 1;
			}
			int min = Mathf.Abs(dx);
			int max = Mathf.Abs(dy);
			if (min <= max)
			{
				min = Mathf.Abs(dy);
				max = Mathf.Abs(dx);

				if (dy < 0)
				{
					py = -1;
				}
				else if (dy > 0)
				{
					py = 1;
				}

				px = 0;
			}

			// The error term starts at half the long span, which centres each step of the short
			// axis.
			xe = min >> 1;
			for (i = 0; i <= min; i++)
			{
				if (WritePixel(x1, y1, x1, y1, c, 1))
					return;

				xe += max;
				if (!(xe < min))
				{
					xe -= min;
					x1 += dx1;
					y1 += dy1;
				}
				else
				{
					x1 += px;
					y1 += py;
				}
			}
		}

		/// <summary>
		/// The bullet starts 0.1 units along its direction so it does not collide with its shooter
		/// at once. The direction is used as given, so its length multiplies the speed.
		/// </summary>
		public void SpawnBullet(float posX, float posY, float dX, float dY, float speed, bool friendly)
		{
			float offset = 0.1f;
			var spr = new Sprite(posX + (dX * offset), posY + (dY * offset), "bullet", Sprite.Kind.Bullet);
			spr.dx = dX;
			spr.dy = dY;
			spr.offset = 32.0f;
			spr.speed = speed;
			spr.friendly = friendly;
			this.sprites.Add(spr);
		}

		/// <summary>
		/// Positions outside the map read as wall 1, so movement treats the border as solid.
		/// </summary>
		int getTileAt(float x, float y)
		{
			if (x < 0 || y < 0 || x >= mapWidth || y >= mapHeight)
			{
				return 1;
			}
			else
			{
				return worldMap[(int)(x), (int)(y)].wallID;
			}
		}

		/// <summary>
		/// Outside the map there is no room, so the result is null.
		/// </summary>
		LayoutRoom getRoomAt(float x, float y)
		{
			if (x < 0 || y < 0 || x >= mapWidth || y >= mapHeight)
			{
				return null;
			}
			else
			{
				return worldMap[(int)(x), (int)(y)].room;
			}
		}


		bool isSolid(float x, float y)
		{
			if (getTileAt(x, y) == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves along x and then y separately, so the player slides along walls. A door on either
		/// axis reports its room in doorRoom, with y overriding x. Returns true if either axis
		/// moved, and a negative speed moves backward.
		/// </summary>
		public bool Move(float moveSpeed, out LayoutRoom doorRoom)
		{
			var moved = 0;

			doorRoom = null;

			var nextX = posX + dirX * moveSpeed;
			var nextY = posY;
			int tile;
			tile = getTileAt(nextX, nextY);
			if (tile == 0)
			{
				posX += dirX * moveSpeed;
				moved++;
			}
			else if (tile == DOORID)
			{
				doorRoom = getRoomAt(nextX, nextY);
			}

			nextX = posX;
			nextY = posY + dirY * moveSpeed;
			tile = getTileAt(nextX, nextY);
			if (tile == 0)
			{
				posY += dirY * moveSpeed;
				moved++;
			}
			else if(tile == DOORID)
			{
				doorRoom = getRoomAt(nextX, nextY);
			}

			return moved > 0;
		}

		/// <summary>
		/// Moves along the perpendicular (dirY, -dirX), one axis at a time. Any non-zero tile,
		/// doors included, blocks it without any door report.
		/// </summary>
		public bool Strafe(float moveSpeed)
		{
			var anyShift = false;
			if (!isSolid(posX + dirY * moveSpeed, posY))
			{
				posX += dirY * moveSpeed;
				anyShift = true;
			}

			if (!isSolid(posX, posY - dirX * moveSpeed))
			{
				posY -= dirX * moveSpeed;
				anyShift = true;
			}

			return anyShift;
		}

		/// <summary>
		/// Rotates dir and plane together by rotSpeed radians, keeping them perpendicular and at
		/// their lengths.
		/// </summary>
		public void Rotate(float rotSpeed)
		{
			var oldDirX = dirX;
			var oldPlaneX = planeX;

			dirX = dirX * Mathf.Cos(rotSpeed) - dirY * Mathf.Sin(rotSpeed);
			dirY = oldDirX * Mathf.Sin(rotSpeed) + dirY * Mathf.Cos(rotSpeed);
			planeX = planeX * Mathf.Cos(rotSpeed) - planeY * Mathf.Sin(rotSpeed);
			planeY = oldPlaneX * Mathf.Sin(rotSpeed) + planeY * Mathf.Cos(rotSpeed);
		}

		/// <summary>
		/// Set in the constructor to the wang map size times 10.
		/// </summary>
		public int mapWidth;
		public int mapHeight;
		/// <summary>
		/// Wall id of locked-room borders. Move reports it through doorRoom, and UnlockRoom clears
		/// it to 0.
		/// </summary>
		public const int DOORID = 10;
		/// <summary>
		/// Incremented once per Kill call.
		/// </summary>
		public static int kills = 0;
	}
}
