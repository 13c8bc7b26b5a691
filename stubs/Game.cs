// Stand-in for the host game's own types, in the global namespace as the game has them: only the members that the
// plugin, the example and the tests use. The game is not rebuilt. Every value here is a plain one of this stand-in's
// own, computed from the inputs (seeds, ids). The four methods that the plugin patches are kept from inlining, so
// that a caller compiled before the patch still reaches it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum EStarType
{
	MainSequence,
	WhiteDwarf,
	NeutronStar,
	BlackHole
}

public enum EPlanetType
{
	None,
	Rocky,
	Gas
}

// Vein types 1 to 14; the ones that the plugin names are named here.
public enum EVeinType : byte
{
	None = 0,
	Iron = 1,
	Copper = 2,
	Oil = 7
}

public class DotNet35Random : System.Random
{
	public DotNet35Random(int seed) : base(seed)
	{
	}
}

public class GameDesc
{
	public int[] savedThemeIds = new int[0];
	public float resourceMultiplier = 1f;
	public bool isInfiniteResource;
}

public class GameData
{
	public GameDesc gameDesc = new GameDesc();
}

public static class GameMain
{
	public static GameData data = new GameData();
}

public static class DSPGame
{
	public static GameDesc GameDesc => GameMain.data.gameDesc;
}

public class GalaxyData
{
	public int birthPlanetId;
}

public class StarData
{
	public int index;
	public int seed;
	public string name;
	public string overrideName;
	public EStarType type;
	public float luminosity;
	public float orbitScaler;
	public float resourceCoef;
	public int planetCount;
	public PlanetData[] planets;
	public int asterBelt1OrbitIndex;
	public int asterBelt2OrbitIndex;
	public float asterBelt1Radius;
	public float asterBelt2Radius;
}

public static class StarGen
{
	public static float[] orbitRadius = Enumerable.Range(0, 16).Select(i => 0.4f * i + 0.05f * i * i).ToArray();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static StarData CreateStar(GalaxyData galaxy, int index, int seed, EStarType type)
	{
		return NewStar(index, seed, type, "Star " + index);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static StarData CreateBirthStar(GalaxyData galaxy, int seed)
	{
		return NewStar(0, seed, EStarType.MainSequence, "Home");
	}

	// The game's own planet generation; the plugin replaces it.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void CreateStarPlanets(GalaxyData galaxy, StarData star, GameDesc gameDesc)
	{
		star.planetCount = 0;
		star.planets = new PlanetData[0];
	}

	private static StarData NewStar(int index, int seed, EStarType type, string name)
	{
		DotNet35Random random = new DotNet35Random(seed);
		return new StarData
		{
			index = index,
			seed = seed,
			name = name,
			type = type,
			luminosity = (float)random.NextDouble() * 2f + 0.1f,
			orbitScaler = (float)random.NextDouble() + 1f,
			resourceCoef = (float)random.NextDouble() * 0.5f + 0.75f
		};
	}
}

public static class PlanetGen
{
	public static PlanetData CreatePlanet(GalaxyData galaxy, StarData star, int[] themeIds, int index, int orbitAround, int orbitIndex, int number, bool gasGiant, int infoSeed, int genSeed)
	{
		PlanetData planet = new PlanetData
		{
			galaxy = galaxy,
			star = star,
			id = (star.index + 1) * 100 + index + 1,
			orbitAround = orbitAround,
			orbitIndex = orbitIndex,
			number = number,
			type = gasGiant ? EPlanetType.Gas : EPlanetType.Rocky,
			seed = genSeed,
			radius = 200f,
			theme = themeIds.Length == 0 ? 0 : themeIds[new DotNet35Random(infoSeed).Next(themeIds.Length)],
			aux = new PlanetAuxData()
		};
		planet.waterItemId = LDB.themes.Select(planet.theme)?.WaterItemId ?? 0;
		planet.data = new PlanetRawData(planet.radius, genSeed);
		return planet;
	}
}

public class PlanetData
{
	public GalaxyData galaxy;
	public StarData star;
	public int id;
	public int orbitAround;
	public int orbitIndex;
	public int number;
	public EPlanetType type;
	public int seed;
	public float radius;
	public int theme;
	public int waterItemId;
	public PlanetRawData data;
	public PlanetAuxData aux;
	public Vector3 birthPoint;
	public Vector3 birthResourcePoint0;
	public Vector3 birthResourcePoint1;

	// The birth point lies on the surface in a direction drawn from the seed; the two resource points lie beside it.
	public void GenBirthPoints(PlanetRawData rawData, int birthSeed)
	{
		DotNet35Random random = new DotNet35Random(birthSeed);
		Vector3 direction = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f).normalized;
		birthPoint = direction * rawData.QueryHeight(direction);
		birthResourcePoint0 = (direction + new Vector3(0.1f, 0f, 0f)).normalized;
		birthResourcePoint1 = (direction + new Vector3(0f, 0f, 0.1f)).normalized;
	}
}

public class PlanetRawData
{
	public VeinData[] veinPool = new VeinData[256];
	public int veinCursor = 1;
	private readonly float radius;
	private readonly float phase;

	public PlanetRawData(float radius, int seed)
	{
		this.radius = radius;
		phase = (float)new DotNet35Random(seed).NextDouble() * MathF.Tau;
	}

	// Hills and hollows up to 1.5 over and under the radius.
	public float QueryHeight(Vector3 vpos)
	{
		vpos.Normalize();
		return radius + 1.5f * (float)(Math.Sin(vpos.x * 17f + phase) * Math.Cos(vpos.z * 13f - vpos.y * 7f));
	}

	// This stand-in's planets carry no vegetation.
	public void EraseVegetableAtPoint(Vector3 vpos)
	{
	}

	public int AddVeinData(VeinData vein)
	{
		if (veinCursor == veinPool.Length)
		{
			Array.Resize(ref veinPool, veinPool.Length * 2);
		}
		veinPool[veinCursor] = vein;
		return veinCursor++;
	}
}

public class PlanetAuxData
{
	// Snaps a point to a grid of 1/256.
	public Vector3 RawSnap(Vector3 pos)
	{
		return new Vector3((float)Math.Round(pos.x * 256f) / 256f, (float)Math.Round(pos.y * 256f) / 256f, (float)Math.Round(pos.z * 256f) / 256f);
	}
}

public struct VeinData
{
	public EVeinType type;
	public short groupIndex;
	public short modelIndex;
	public int amount;
	public int productId;
	public Vector3 pos;
	public int minerCount;
}

public class PlanetAlgorithm
{
	public PlanetData planet;
	public Vector3[] veinVectors = new Vector3[64];
	public EVeinType[] veinVectorTypes = new EVeinType[64];
	public int veinVectorCount;
	public List<Vector2> tmp_vecs = new List<Vector2>();

	public PlanetAlgorithm(PlanetData planet)
	{
		this.planet = planet;
	}

	// The game's own vein generation; the plugin replaces it.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void GenerateVeins()
	{
	}
}

public class VeinProto
{
}

// Index = vein type number.
public static class PlanetModelingManager
{
	public static VeinProto[] veinProtos = new VeinProto[15];
	public static int[] veinModelIndexs = Enumerable.Range(0, 15).Select(i => i * 4).ToArray();
	public static int[] veinModelCounts = Enumerable.Repeat(4, 15).ToArray();
	public static int[] veinProducts = Enumerable.Range(0, 15).Select(i => i == 0 ? 0 : 1000 + i).ToArray();
}

// Vein arrays are indexed by vein type number less one; RareSettings holds four values a rare vein.
public class ThemeProto
{
	public int ID;
	public int WaterItemId;
	public int[] VeinSpot;
	public float[] VeinCount;
	public float[] VeinOpacity;
	public int[] RareVeins = new int[0];
	public float[] RareSettings = new float[0];
}

public class ThemeProtoSet
{
	public List<ThemeProto> dataArray = new List<ThemeProto>
	{
		new ThemeProto { ID = 1, VeinSpot = new[] { 6, 4, 2, 2, 3, 1, 2 }, VeinCount = new[] { 0.7f, 0.6f, 0.5f, 0.5f, 0.6f, 0.5f, 1f }, VeinOpacity = new[] { 0.7f, 0.6f, 0.5f, 0.5f, 0.6f, 0.5f, 1f } },
		new ThemeProto { ID = 2, WaterItemId = 1000, VeinSpot = new[] { 5, 5, 3, 0, 2, 2, 1 }, VeinCount = new[] { 0.6f, 0.7f, 0.5f, 0f, 0.5f, 0.6f, 1f }, VeinOpacity = new[] { 0.6f, 0.7f, 0.5f, 0f, 0.5f, 0.6f, 1f } },
		new ThemeProto { ID = 3, VeinSpot = new[] { 4, 3, 4, 1, 2, 3, 0 }, VeinCount = new[] { 0.5f, 0.5f, 0.7f, 0.4f, 0.5f, 0.7f, 0f }, VeinOpacity = new[] { 0.5f, 0.5f, 0.7f, 0.4f, 0.5f, 0.7f, 0f }, RareVeins = new[] { 11 }, RareSettings = new[] { 0f, 0.5f, 0.2f, 0.3f } }
	};

	public ThemeProto Select(int id)
	{
		return dataArray.Find(theme => theme.ID == id);
	}
}

public static class LDB
{
	public static ThemeProtoSet themes = new ThemeProtoSet();
}
