/*
 * Drops extra items when ripe rye (174) or cotton (204) is removed. Rye counts as ripe above size
 * 2 when wild and at size 4 or more otherwise, and cotton at exactly size 2 in either case. A ripe
 * plant drops a random count of block 998 data 2 pickables inside its cell. SowMode round-trips
 * through Load and Save under Mode.
 */
using System;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
  public class SubsystemStrawBlockBehavior :SubsystemBlockBehavior
  {
    Random m_random = new Random();
    SubsystemPickables m_subsystemPickables;
    public int SowMode;

    public override int[] HandledBlocks
    {
      get
      {
        return new int[2] { 174, 204 };
      }
    }

    public override void Load(
      ValuesDictionary valuesDictionary)
    {
      base.Load(valuesDictionary);
      m_subsystemPickables = Project.FindSubsystem<SubsystemPickables>(true);
      SowMode = valuesDictionary.GetValue<int>("Mode");
    }

    public override void Save(
      ValuesDictionary valuesDictionary)
    {
      valuesDictionary.SetValue<int>("Mode", SowMode);
    }

    public override void OnBlockRemoved(
      int value,
      int newValue,
      int x,
      int y,
      int z)
    {
      int data = Terrain.ExtractData(value);
      // Both layouts are decoded from the same data up front. Only the one matching the block's
      // contents decides the drop.
      int ryeSize = RyeBlock.GetSize(data);
      bool ryeIsWild = RyeBlock.GetIsWild(data);
      int cottonSize = CottonBlock.GetSize(data);
      bool cottonIsWild = CottonBlock.GetIsWild(data);
      // Rye data is read through the rye layout and cotton data through the cotton layout.
      if (Terrain.ExtractContents(value) == 174 ? (ryeIsWild && ryeSize > 2) || (!ryeIsWild && ryeSize >= 4) : (cottonIsWild && cottonSize == 2) || (!cottonIsWild && cottonSize == 2))
      {
        // The count comes from m_random.Int(0, 2), and a count of zero drops nothing.
        int count = m_random.Int(0, 2);
        // All items from one removal share a single position, in the middle half of the cell on X
        // and Z and a quarter of a block up.
        Vector3 position = new Vector3(x + m_random.Float(0.25f, 0.75f), y + 0.25f, z + m_random.Float(0.25f, 0.75f));
        for (int index = 0; index < count; ++index)
          m_subsystemPickables.AddPickable(Terrain.MakeBlockValue(998, 0, 2), 1, position, new Vector3?(), new Matrix?());
      }
    }

  }
}
