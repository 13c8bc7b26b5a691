// The example: does the loader's part (load the plugin and call Awake) and the game's part (generate a galaxy through
// the patched methods), then prints what it generated. Usage: dotnet run --project example -- SEED
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using DSP_StarGen;

// The seed comes from the first argument; with no argument args[0] throws, and text that is not a
// number makes int.Parse throw.
int seed = int.Parse(args[0]);
BepInPlugin plugin = typeof(DSP_MinerBoost).GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"Loading {plugin.Name} {plugin.Version}");
// The patches are installed here, so every generation call below reaches the patched methods.
new DSP_MinerBoost().Awake();

GameMain.data.gameDesc = new GameDesc { savedThemeIds = LDB.themes.dataArray.Select(theme => theme.ID).ToArray(), resourceMultiplier = 1f, isInfiniteResource = false };
GalaxyData galaxy = new GalaxyData();
// The three stars draw their seeds in turn from one stream, so reordering the CreateStar calls
// changes each star's seed.
DotNet35Random random = new DotNet35Random(seed);
StarData[] stars =
{
	StarGen.CreateBirthStar(galaxy, seed),
	StarGen.CreateStar(galaxy, 1, random.Next(), EStarType.WhiteDwarf),
	StarGen.CreateStar(galaxy, 2, random.Next(), EStarType.NeutronStar),
	StarGen.CreateStar(galaxy, 3, random.Next(), EStarType.BlackHole)
};
foreach (StarData star in stars)
{
	StarGen.CreateStarPlanets(galaxy, star, DSPGame.GameDesc);
}
// The birth planet is the home star's first non-gas body; First throws if the home star has none.
galaxy.birthPlanetId = stars[0].planets.First(planet => planet.type != EPlanetType.Gas).id;

foreach (StarData star in stars)
{
	Console.WriteLine($"{star.name} ({star.type}) luminosity {star.luminosity:0.###}, inner belt orbit {star.asterBelt1OrbitIndex} radius {star.asterBelt1Radius:0.###}, outer belt orbit {star.asterBelt2OrbitIndex} radius {star.asterBelt2Radius:0.###}");
	foreach (PlanetData planet in star.planets)
	{
		string orbits = planet.orbitAround == 0 ? "the star" : "planet " + planet.orbitAround;
		Console.WriteLine($"  body {planet.id}: {planet.type} number {planet.number}, orbit {planet.orbitIndex} around {orbits}, theme {planet.theme}{(planet.id == galaxy.birthPlanetId ? ", birth planet" : "")}");
		if (planet.type == EPlanetType.Gas)
		{
			continue;
		}
		new PlanetAlgorithm(planet).GenerateVeins();
		// Slot 0 of the pool is never filled because the cursor starts at 1, so for a cursor of 5
		// this takes slots 1 to 4.
		foreach (var veins in planet.data.veinPool.Skip(1).Take(planet.data.veinCursor - 1).GroupBy(vein => (int)vein.type).OrderBy(group => group.Key))
		{
			// The sum is summed as long because a vein can hold 1000000000, and three such veins
			// overflow an int.
			Console.WriteLine($"    vein type {veins.Key}: {veins.Count()} veins, {veins.Sum(vein => (long)vein.amount)} in all");
		}
	}
}
