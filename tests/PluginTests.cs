/*
 * Each test runs the patched game code that the static constructor installs once for the process.
 * The luminosity fields are initialized before that constructor body runs, so they hold unpatched
 * values. Veins builds one planet with a single theme and runs the patched vein generation.
 * StarSystem builds a star and its patched planets. All tests share one galaxy and GameMain's
 * description, and some tests change birthPlanetId and isInfiniteResource on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DSP_StarGen;
using HarmonyLib;
using Xunit;

// Patches and the game's statics are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
	private static readonly GalaxyData galaxy = new GalaxyData();
	// The stand-in's own luminosities, read before the plugin loads.
	private static readonly float starLuminosity = StarGen.CreateStar(galaxy, 1, 42, EStarType.MainSequence).luminosity;
	private static readonly float birthLuminosity = StarGen.CreateBirthStar(galaxy, 42).luminosity;

	/// <summary>
	/// This runs once, before the first test uses the class, so every test sees the patched
	/// methods.
	/// </summary>
	static PluginTests()
	{
		new DSP_MinerBoost().Awake();
	}

	private static VeinData[] Veins(EStarType starType, int theme, bool birthPlanet = false)
	{
		// A one-element theme array makes the drawn theme always this one. Index 0 of star 1 gives
		// id (1 + 1) * 100 + 0 + 1 = 201.
		PlanetData planet = PlanetGen.CreatePlanet(galaxy, StarGen.CreateStar(galaxy, 1, 7, starType), new[] { theme }, 0, 0, 1, 1, false, 1, 2);
		// The galaxy is shared, so each call resets the birth planet id, to 201 or to 0.
		galaxy.birthPlanetId = birthPlanet ? planet.id : 0;
		new PlanetAlgorithm(planet).GenerateVeins();
		return planet.data.veinPool.Skip(1).Take(planet.data.veinCursor - 1).ToArray();
	}

	private static StarData StarSystem(int index, int seed)
	{
		StarData star = StarGen.CreateStar(galaxy, index, seed, EStarType.MainSequence);
		StarGen.CreateStarPlanets(galaxy, star, GameMain.data.gameDesc);
		return star;
	}

	[Fact]
	public void AwakePatchesTheFourGameMethods()
	{
		foreach (var method in new[] { AccessTools.Method(typeof(StarGen), "CreateStar"), AccessTools.Method(typeof(StarGen), "CreateBirthStar"), AccessTools.Method(typeof(StarGen), "CreateStarPlanets"), AccessTools.Method(typeof(PlanetAlgorithm), "GenerateVeins") })
		{
			// GetPatchInfo gives null for a method that has no patches, so an unpatched method
			// fails here with a NullReferenceException.
			Assert.Contains(DSP_MinerBoost.pluginGuid, Harmony.GetPatchInfo(method).Owners);
		}
	}

	[Fact]
	public void CreateStarIsTenTimesBrighter()
	{
		// The index and seed match the field's call, so any difference comes only from the patch.
		Assert.Equal(starLuminosity * 10f, StarGen.CreateStar(galaxy, 1, 42, EStarType.MainSequence).luminosity);
	}

	[Fact]
	public void BirthStarIsSolAndTenTimesBrighter()
	{
		StarData star = StarGen.CreateBirthStar(galaxy, 42);
		Assert.Equal(birthLuminosity * 10f, star.luminosity);
		Assert.Equal("Sol", star.name);
		Assert.Equal("Sol", star.overrideName);
	}

	[Fact]
	public void HomeSystemHasEightBodiesAndAGasGiantAtOrbitThreeWithAMoon()
	{
		StarData home = StarGen.CreateBirthStar(galaxy, 42);
		StarGen.CreateStarPlanets(galaxy, home, GameMain.data.gameDesc);
		Assert.Equal(8, home.planets.Length);
		int giant = Array.FindIndex(home.planets, planet => planet.type == EPlanetType.Gas && planet.orbitIndex == 3);
		// The moon is expected at the very next index and names the giant's number in orbitAround.
		// If no gas giant is at orbit 3, FindIndex gives -1 and the indexing throws.
		Assert.Equal(home.planets[giant].number, home.planets[giant + 1].orbitAround);
	}

	[Fact]
	public void BirthPlanetStartsWithSixIronAndSixCopperVeins()
	{
		VeinData[] veins = Veins(EStarType.MainSequence, 1, birthPlanet: true);
		Assert.Equal(6, veins.Count(vein => vein.groupIndex == 1 && vein.type == EVeinType.Iron));
		Assert.Equal(6, veins.Count(vein => vein.groupIndex == 2 && vein.type == EVeinType.Copper));
	}

	[Fact]
	public void BeltsFollowTheirRulesAndTheSameSeedGivesTheSameSystem()
	{
		// On seed 3372 the home star's last planet lies at orbit 3, so its outer belt is pushed out to orbit 5.
		foreach (int seed in Enumerable.Range(1, 200).Append(3372))
		{
			// Odd seeds build star index 1 and even seeds build star index 0.
			StarData star = StarSystem(seed % 2, seed);
			string Describe(StarData s) => string.Join(",", s.planets.Select(p => $"{p.type}{p.orbitIndex}/{p.orbitAround}")) + $"|{s.asterBelt1OrbitIndex}:{s.asterBelt1Radius}|{s.asterBelt2OrbitIndex}:{s.asterBelt2Radius}";
			// Building the same system twice and comparing the descriptions checks that generation
			// depends only on index and seed.
			Assert.Equal(Describe(star), Describe(StarSystem(seed % 2, seed)));
			Assert.True(star.asterBelt2OrbitIndex == 0 || star.asterBelt2OrbitIndex >= 5);
			int inner = star.asterBelt1OrbitIndex;
			// && binds tighter than ||, so a nonzero inner belt must sit one orbit inside the
			// first gas giant, on an orbit no planet of the star uses. First runs only when inner
			// is nonzero.
			Assert.True(inner == 0 || inner == star.planets.First(p => p.type == EPlanetType.Gas).orbitIndex - 1 && !star.planets.Any(p => p.orbitAround == 0 && p.orbitIndex == inner));
			foreach ((int index, float radius) in new[] { (inner, star.asterBelt1Radius), (star.asterBelt2OrbitIndex, star.asterBelt2Radius) })
			{
				if (index > 0)
				{
					// A belt's radius must lie within about 10% of its scaled orbit. For orbit 5,
					// orbitRadius is 0.4 * 5 + 0.05 * 25 = 3.25; with a scaler of 1.5 that is
					// 4.875, so the allowed range is about 4.39 to 5.36.
					Assert.InRange(radius / (StarGen.orbitRadius[index] * star.orbitScaler), 0.8999f, 1.1001f);
				}
			}
		}
	}

	[Fact]
	public void VeinRules()
	{
		// A theme that is not found gives no veins.
		Assert.Empty(Veins(EStarType.MainSequence, 99));

		// Infinite resources fill every vein but oil.
		GameMain.data.gameDesc.isInfiniteResource = true;
		VeinData[] infinite = Veins(EStarType.MainSequence, 1);
		// The flag is reset at once so that later calls get finite veins; if Veins throws, the
		// flag stays set.
		GameMain.data.gameDesc.isInfiniteResource = false;
		Assert.Contains(infinite, vein => vein.type == EVeinType.Oil);
		// Comparing the two bools requires that exactly the non-oil veins hold 1000000000.
		Assert.All(infinite, vein => Assert.Equal(vein.type != EVeinType.Oil, vein.amount == 1000000000));

		// Theme 2 has water: no vein lies under the radius.
		Assert.All(Veins(EStarType.MainSequence, 2), vein => Assert.True(vein.pos.sqrMagnitude >= 199.99f * 199.99f));

		// A white dwarf adds types 9, 10 and 12 that theme 3 lacks; theme 3's rare type 11 gets veins too.
		HashSet<int> types = Veins(EStarType.WhiteDwarf, 3).Select(vein => (int)vein.type).ToHashSet();
		// xUnit's Subset takes the superset first, so the generated types must include all four of
		// 9, 10, 11 and 12.
		Assert.Subset(types, new HashSet<int> { 9, 10, 11, 12 });
	}
}
