/*
 * Turns item 1005 into an automatic weapon built on the inherited musket aiming. While aim is
 * held, OnAim fires a NewBulletBlock projectile from a muzzle beside the eye at most once per 0.1
 * seconds of game time, and each shot costs one point of tool damage. Each miner's aim start time
 * lives in the inherited m_aimStartTimes dictionary. It is added on the first call and removed on
 * cancel or completion. Aim time drives both the random jitter and an upward lift of the aim.
 * Bullets disappear when they stop, and the bullet block's behavior handles their hits.
 */
using System;
using System.Collections.Generic;
using Engine;
using GameEntitySystem;
using Engine.Media;

namespace Game
{
    public class SubsystemThunderSwordBlockBehavior : SubsystemMusketBlockBehavior
    {

        /// <summary>
        /// Gets the block IDs handled by this behavior.
        /// </summary>
        /// <value>
        /// The handled blocks.
        /// </value>
        public override int[] HandledBlocks
        {
            get
            {
                return new int[]{1005};
            }
        }



        /// <summary>
        /// Performed by the client after aiming starts, changes, ends or fails to start.
        /// </summary>
        /// <param name="aim">The aim.</param>
        /// <param name="componentMiner">The component miner.</param>
        /// <param name="state">The aim state.</param>
        /// <returns></returns>
        public override bool OnAim(Engine.Ray3 aim, ComponentMiner componentMiner, AimState state)
        {
            IInventory inventory = componentMiner.Inventory;
            // Without an inventory or an active slot, nothing happens and OnAim returns false.
            if (inventory != null)
            {
                int activeSlotIndex = inventory.ActiveSlotIndex;
                if (activeSlotIndex >= 0)
                {
                    int slotValue = inventory.GetSlotValue(activeSlotIndex);
                    int slotCount = inventory.GetSlotCount(activeSlotIndex);
                    int newSlotValue = slotValue;
                    double startTime;
                    // The first call for a miner records the start time, and later calls reuse it.
                    // aimTime is therefore 3 three seconds after aiming began.
                    if (!m_aimStartTimes.TryGetValue(componentMiner, out startTime))
                    {
                        startTime = m_subsystemTime.GameTime;
                        m_aimStartTimes[componentMiner] = startTime;
                    }
                    float aimTime = (float)(m_subsystemTime.GameTime - startTime);
                    // Game time is wrapped at 1000 to form the noise input, and the three channels
                    // are offset by 100 and 200 so they move independently. Jitter amplitude is
                    // 0.03 (0.01 when sneaking) until 6.5 seconds of aim, then grows by 0.2 over
                    // the next 40 seconds. Standing at 26.5 seconds, it is 0.03 + 0.1 = 0.13.
                    float time = (float)MathUtils.Remainder(m_subsystemTime.GameTime, 1000.0);
                    //Time that is added to the direction of aiming grows with your aim time.
                    Vector3 offset = ((componentMiner.ComponentCreature.ComponentBody.IsSneaking ? 0.01f : 0.03f) + 0.2f * MathUtils.Saturate((aimTime - 6.5f) / 40f)) * new Vector3()
                    {
                        X = SimplexNoise.OctavedNoise(time, 2f, 3, 2f, 0.5f, false),
                        Y = SimplexNoise.OctavedNoise(time + 100f, 2f, 3, 2f, 0.5f, false),
                        Z = SimplexNoise.OctavedNoise(time + 200f, 2f, 3, 2f, 0.5f, false)
                    };
                    //Shelling effect.
                    if(aimTime > 1)
                    {
                        // Between 1 and 6 seconds of aim, the lift is 0.1 per second past the
                        // first, giving 0.2 at 3 seconds. From 6 seconds on, where 0.2 times
                        // aimTime reaches 1.2, a fixed 0.3 is added.
                        if(0.2f * aimTime < 1.2f)
                        {
                            aim.Direction.Y += 0.1f * (aimTime - 1);
                        } else
                        {
                            aim.Direction.Y += 0.3f;
                        }
                    } 
                    //Direction of shooting.
                    aim.Direction = Vector3.Normalize(aim.Direction + offset * 2f);
                    switch (state)
                    {
                        case AimState.InProgress:
                            // The hand pose needs a first-person model, and the sights also need a
                            // player.
                            ComponentFirstPersonModel componentFirstPersonModel = componentMiner.Entity.FindComponent<ComponentFirstPersonModel>();
                            if (componentFirstPersonModel != null)
                            {
                                ComponentPlayer componentPlayer = componentMiner.ComponentPlayer;
                                if (componentPlayer != null)
                                {
                                    componentPlayer.ComponentAimingSights.ShowAimingSights(aim.Position, aim.Direction);
                                }
                                componentFirstPersonModel.ItemOffsetOrder = new Vector3(-0.21f, 0.15f, 0.08f);
                                componentFirstPersonModel.ItemRotationOrder = new Vector3(-0.7f, 0f, 0f);
                            }
                            // Limits firing to at most one shot per 0.1 seconds of game time while
                            // aim is in progress.
                            if (m_subsystemTime.PeriodicGameTimeEvent(0.1, 0.0))
                            {
                                Vector3 position = componentMiner.ComponentCreature.ComponentCreatureModel.EyePosition;
                                Matrix globalTransform = componentMiner.ComponentCreature.ComponentBody.Matrix;
                                // The muzzle sits 0.3 to the right of and 0.2 below the eye, in
                                // the body's orientation.
                                Vector3 muzzle = position + globalTransform.Right * 0.3f - globalTransform.Up * 0.2f;
                                // muzzle cancels out, so direction is just the aim direction.
                                Vector3 direction = Vector3.Normalize(muzzle + aim.Direction * 10f - muzzle);
                                // side and across span the plane across direction and carry the
                                // sideways scatter; Cross with UnitY fails to give a direction when
                                // aiming straight up or down.
                                Vector3 side = Vector3.Normalize(Vector3.Cross(direction, Vector3.UnitY));
                                Vector3 across = Vector3.Normalize(Vector3.Cross(direction, side));
                                // Raising count would fire a spread burst from the same muzzle,
                                // still with a single sound and one point of tool damage per shot
                                // event.
                                int count = 1;
                                // Scatter is 0.01 sideways and 0.05 along direction, before scaling
                                // by 280.
                                Vector3 scatter = new Vector3(0.01f, 0.01f, 0.05f);
                                for (int i = 0; i < count; i++)
                                {
                                    Vector3 deviation = (m_random.Float(-scatter.X, scatter.X) * side) + (m_random.Float(-scatter.Y, scatter.Y) * across) + (m_random.Float(-scatter.Z, scatter.Z) * direction);
                                    // Fired with speed about 280 along direction and owned by the
                                    // shooter's creature, which the bullet behavior uses for its
                                    // range.
                                    Projectile projectile = m_subsystemProjectiles.FireProjectile(NewBulletBlock.Index, muzzle, 280f * (direction + deviation), Vector3.Zero, componentMiner.ComponentCreature);
                                    // FireProjectile can return null. The shot then still makes
                                    // its sound and noise and still damages the tool.
                                    if (projectile != null)
                                    {
                                        projectile.ProjectileStoppedAction = ProjectileStoppedAction.Disappear;
                                    }
                                }
                                m_subsystemAudio.PlaySound("Audio/Guns/Rifle", 1.5f, m_random.Float(-0.1f, 0.1f), componentMiner.ComponentCreature.ComponentCreatureModel.EyePosition, 10f, true);
                                // Noise is made at the muzzle with loudness 1 and range 40.
                                m_subsystemNoise.MakeNoise(muzzle, 1f, 40f);
                                componentMiner.DamageActiveTool(1);
                            }
                            // The arm pose orders are set on every in-progress call, not only on
                            // frames that fire.
                            componentMiner.ComponentCreature.ComponentCreatureModel.AimHandAngleOrder = 1.4f;
                            componentMiner.ComponentCreature.ComponentCreatureModel.InHandItemOffsetOrder = new Vector3(-0.08f, -0.08f, 0.07f);
                            break;
                        // Ending the aim either way forgets the start time, so the next aim begins
                        // again with no jitter growth and no lift.
                        case AimState.Cancelled:
                            m_aimStartTimes.Remove(componentMiner);
                            break;
                        case AimState.Completed:
                            m_aimStartTimes.Remove(componentMiner);
                            break;
                    }

                    if (newSlotValue != slotValue)
                    {
                        inventory.RemoveSlotItems(activeSlotIndex, 30);
                        inventory.AddSlotItems(activeSlotIndex, newSlotValue, 1);
                    }
                }
            }
            return false;
        }
    }
}
