/*
 * Draws a floating name and HP label above a creature, coloured by how dangerous it is to the
 * first player, and on update moves a summoned herd creature into the "Player" herd. Load caches
 * the creature, the models renderer and the players subsystem, and reads the starting
 * DangerousLevel. Draw recomputes dangerousLevel before choosing the colour, then queues the text
 * into the models renderer's primitives renderer with depth reading on.
 */
using System;
using System.Linq;
using Engine;
using Engine.Media;
using Engine.Audio;
using Engine.Graphics;
using GameEntitySystem;
using TemplatesDatabase;
namespace Game
{
  public class ComponentCreatureInfo : Component, IDrawable, IUpdateable
  {
        private ComponentCreature m_componentCreature;
        private SubsystemModelsRenderer m_subsystemModelsRenderer;
        private SubsystemPlayers players;
        /// <summary>
        /// Colour key for the label: 0 draws green, 2 red, and any other value white.
        /// </summary>
        public int dangerousLevel;
        public int[] DrawOrders
        {
            get
            {
                return m_drawOrders;
            }
        }

        public UpdateOrder UpdateOrder => UpdateOrder.Default;
        public override void Load(ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
        {
            m_componentCreature = this.Entity.FindComponent<ComponentCreature>(true);
            m_subsystemModelsRenderer = this.Project.FindSubsystem<SubsystemModelsRenderer>(true);
            players = this.Project.FindSubsystem<SubsystemPlayers>(true);
            dangerousLevel = valuesDictionary.GetValue<int>("DangerousLevel");
        }
        public void Update(float dt)
        {
            // Both components must exist and summoning must be enabled. The herd name is then set
            // again on every update, so any other herd name given to this creature is replaced on
            // the next frame.
            ComponentHerdBehavior herdBehavior = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>();
            ComponentSummonBehavior componentSummon = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentSummonBehavior>();
            if (herdBehavior != null && componentSummon != null && componentSummon.m_isEnabled)
            {
                herdBehavior.HerdName = "Player";
            }
        }
        public void Draw(Camera camera, int drawOrder)
        {
            if (m_componentCreature != null)
            {
                ComponentPlayer player =(players.ComponentPlayers.Count <= 0) ? null : players.ComponentPlayers[0];
                ComponentHerdBehavior herdBehavior = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>();
                ComponentMiner componentMiner = m_componentCreature.ComponentBody.Entity.FindComponent<ComponentMiner>();
                ComponentHerdBehavior playerHerdBehavior = player.ComponentMiner.ComponentCreature.ComponentBody.Entity.FindComponent<ComponentHerdBehavior>();
                // A creature in the player's herd becomes 0, and otherwise an attack power of 3 or
                // more makes it 2. A creature outside the herd with lower power keeps its previous
                // level, including a 0 set on an earlier frame.
                if (herdBehavior != null && playerHerdBehavior != null && herdBehavior.HerdName == playerHerdBehavior.HerdName)
                {
                    dangerousLevel = 0;
                }
                else if (componentMiner.AttackPower >= 3)
                {
                    dangerousLevel = 2;
                }
                // The HP shown is health scaled by attack resilience, so health 0.5 with
                // resilience 20 shows 10.
                float hp = m_componentCreature.ComponentHealth.Health * m_componentCreature.ComponentHealth.AttackResilience;
                string label = m_componentCreature.DisplayName + "[HP:" + hp.ToString() + "]";
                // The anchor is 1.02 box heights above the body position plus 0.3, converted into
                // view space so the glyph axes below can also be given in view space.
                Vector3 viewPosition = Vector3.Transform(m_componentCreature.ComponentBody.Position + 1.02f * Vector3.UnitY * m_componentCreature.ComponentBody.BoxSize.Y + new Vector3(0f, 0.3f, 0f), camera.ViewMatrix);
                // The 0.005-unit right and down axes set the glyph size and keep the text facing
                // the camera.
                Vector3 right = Vector3.TransformNormal(0.005f * Vector3.Normalize(Vector3.Cross(camera.ViewDirection, camera.ViewUp)), camera.ViewMatrix);
                Vector3 down = Vector3.TransformNormal(-0.005f * Vector3.UnitY, camera.ViewMatrix);
                if (viewPosition.Z < 0)
                {
                    // The label fades from full colour at 4 units to fully transparent at 7. At
                    // 5.5 units the saturate term is 0.5, so the colour sits halfway to
                    // transparent.
                    Color color = Color.Lerp((dangerousLevel == 0) ? new Color(135, 255, 99) : ((dangerousLevel == 2) ? Color.Red : Color.White), Color.Transparent, MathUtils.Saturate((viewPosition.Length() - 4f) / 3f));
                    if (color.A > 8)
                    {
                        BitmapFont font = ContentManager.Get<BitmapFont>("Fonts/Pericles");
                        PrimitivesRenderer3D primitivesRenderer = m_subsystemModelsRenderer.PrimitivesRenderer;
                        primitivesRenderer.FontBatch(font, 1, DepthStencilState.DepthRead, RasterizerState.CullNoneScissor, BlendState.AlphaBlend, SamplerState.LinearClamp).QueueText(label, viewPosition, right, down, color, TextAnchor.HorizontalCenter | TextAnchor.Bottom);
                    }
                }
            }
        }

        private static int[] m_drawOrders = new int[1];
    }
}
