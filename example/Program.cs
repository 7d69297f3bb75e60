// The start: the host's part and no more. It makes a world from the host's and the mod's
// content, adds the player, runs the update loop for five seconds of game time and prints what
// the mod brought and what the run produced.
using System;
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;

GameManager.Initialize();
Project project = GameManager.CreateWorld(new WorldSettings { TerrainGenerationMode = TerrainGenerationMode.Continent, Seed = 7 });
ComponentPlayer player = GameManager.AddPlayer(project, new Vector3(8.5f, 80f, 8.5f));
GameManager.Run(project, 5f);

Console.WriteLine("Mod blocks:");
foreach (Block block in BlocksManager.Blocks.Distinct().Where(b => b.GetType().Assembly.GetName().Name == "Mod"))
{
	Console.WriteLine($"  {block.BlockIndex} {block.GetType().Name} {block.GetDisplayName(null, block.BlockIndex)}");
}
Console.WriteLine("Mod subsystems:");
foreach (Subsystem subsystem in project.Subsystems.Where(s => s.GetType().Assembly.GetName().Name == "Mod"))
{
	Console.WriteLine($"  {subsystem.GetType().FullName}");
}
Console.WriteLine("Entity templates:");
foreach (var template in DatabaseManager.GameDatabase.Database.DatabaseObjects.Values.Where(o => o.Type == DatabaseManager.GameDatabase.EntityTemplateType))
{
	Console.WriteLine($"  {template.Name}: {string.Join(", ", template.Node.Elements().Select(e => e.Attribute("Name").Value))}");
}
Console.WriteLine("Run:");
Console.WriteLine($"  game time {project.FindSubsystem<SubsystemTime>().GameTime:0.00} s, terrain generator {project.FindSubsystem<Game.SubsystemTerrain>().TerrainContentsGenerator.GetType().FullName}");
Console.WriteLine($"  player at {player.ComponentMiner.ComponentCreature.ComponentBody.Position}, standing on {player.ComponentMiner.ComponentCreature.ComponentBody.StandingOnValue}");
Console.WriteLine($"  block entities (generated crafting tables and furnaces): {project.FindSubsystem<SubsystemBlockEntities>().m_blockEntities.Count}");
