/*
 * Dries items in a block-entity inventory: slots 0–2 accept one specific block value, and slot 3
 * collects the output. Update advances progress under open daylight sky and zeroes it in heavy
 * precipitation or when the inputs are empty. At 1 it turns one item from each non-empty input
 * into one output. Save writes progress, so a partial cycle survives reloading.
 */
using System;
using System.Xml.Linq;
using Engine;
using GameEntitySystem;

namespace Game
{
    public class ComponentDryer : ComponentInventoryBase, IUpdateable
    {
    	public UpdateOrder UpdateOrder
    	{
    		get
    		{
    			return UpdateOrder.Default;
    		}
    	}

    	public override void Load(TemplatesDatabase.ValuesDictionary valuesDictionary, IdToEntityMap idToEntityMap)
    	{
    		base.Load(valuesDictionary, idToEntityMap);
    		this.m_subsystemSky = base.Project.FindSubsystem<SubsystemSky>(true);
    		this.m_subsystemTerrain = base.Project.FindSubsystem<SubsystemTerrain>(true);
    		this.progress = valuesDictionary.GetValue<float>("Progress");
    		// point comes from the block entity, so it is set even for entities created without
    		// assigning it.
    		this.point = base.Entity.FindComponent<ComponentBlockEntity>(true).Coordinates;
    	}

    	public override void Save(TemplatesDatabase.ValuesDictionary valuesDictionary, EntityToIdMap entityToIdMap)
    	{
    		base.Save(valuesDictionary, entityToIdMap);
    		valuesDictionary.SetValue<float>("Progress", this.progress);
    	}

    	public void Update(float dt)
    	{
    		// Grows only when sky light is above 0.25 and nothing in the column is above the
    		// dryer. At 0.05 per second, a cycle takes 20 seconds; for example, dt = 0.05 adds
    		// 0.0025.
    		if (this.m_subsystemSky.SkyLightIntensity > 0.25f && this.m_subsystemTerrain.Terrain.GetTopHeight(this.point.X, this.point.Z) <= this.point.Y)
    		{
    			this.progress += 0.05f * dt;
    		}
    		// Runs after the increment, so it cancels that frame's growth.
    		if (this.m_slots[0].Count <= 0 && this.m_slots[1].Count <= 0 && this.m_slots[2].Count <= 0 || this.m_subsystemSky.m_subsystemWeather.GlobalPrecipitationIntensity >= 0.75f)
    		{
    			this.progress = 0f;
    		}
    		if (this.progress >= 1f)
    		{
    			this.progress = 0f;
    			// Input counts 2, 0, 5 become 1, 0, 4, and slot 3 gains 2.
    			for (int i = 0; i < 3; i++)
    			{
    				if (this.m_slots[i].Count >= 1)
    				{
    					this.m_slots[i].Count--;
    					this.m_slots[3].Value = Terrain.MakeBlockValue(998, 0, 3);
    					this.m_slots[3].Count++;
    				}
    			}
    		}
    	}

    	/// <summary>
    	/// Slot 3 reports capacity 0, so only Update fills it.
    	/// </summary>
    	public override int GetSlotCapacity(int slotIndex, int value)
    	{
    		if (slotIndex != 3 && value == Terrain.MakeBlockValue(998, 0, 2))
    		{
    			return base.GetSlotCapacity(slotIndex, value);
    		}
    		return 0;
    	}

    	public float progress;

    	public SubsystemSky m_subsystemSky;

    	private SubsystemTerrain m_subsystemTerrain;

    	public Point3 point;
    }
}
