/*
 * Harmony patches adjust the game's star and planet generation. Two postfixes multiply the
 * luminosity of the stars returned by the two star-creation methods by ten, and rename the birth
 * star. Two prefixes replace methods outright by returning false. The first lays out eight bodies
 * plus asteroid belts around a star. The second places resource veins on a planet. Awake must run
 * PatchAll before any generation call for these patches to take effect.
 */
using System;
using System.Linq;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace DSP_StarGen
{
	/// <summary>
	/// BepInEx reads this attribute to identify and load the plugin; the GUID also serves as the
	/// Harmony instance id.
	/// </summary>
	[BepInPlugin(pluginGuid, pluginName, pluginVersion)]

	public class DSP_MinerBoost : BaseUnityPlugin
	{

		public const string pluginGuid = "dsp.stargen.btn";
		public const string pluginName = "stargen";
		public const string pluginVersion = "0.0.1";

		/// <summary>
		/// Unity calls Awake when the plugin loads; PatchAll scans this assembly for every
		/// [HarmonyPatch] class and applies it.
		/// </summary>
		public void Awake()
		{

			new Harmony(pluginGuid).PatchAll();
		}

	}


	[HarmonyPatch(typeof(StarGen), "CreateStar")]
	public class StarGen_CreateStar
	{
		/// <summary>
		/// Taking __result by ref lets the postfix modify the star that CreateStar returns; for
		/// example, a luminosity of 0.8 becomes 8.0.
		/// </summary>
		public static void Postfix(ref StarData __result)
		{
			__result.luminosity = __result.luminosity * 10.0f;
		}
		
		/// <summary>
		/// Box–Muller transform: r1 and r2 uniform in [0,1) give a normal sample with the given
		/// mean and deviation; using 1 - r1 keeps the logarithm's argument in (0,1] so it stays
		/// finite.
		/// </summary>
		private static float RandNormal(float averageValue, float standardDeviation, double r1, double r2)
		{
			return averageValue + standardDeviation * (float)(Math.Sqrt(-2.0 * Math.Log(1.0 - r1)) * Math.Sin(2.0 * Math.PI * r2));
		}
	}


	[HarmonyPatch(typeof(StarGen), "CreateBirthStar")]
	public class StarGen_CreateBirthStar
	{
		/// <summary>
		/// Both name fields are set, so the displayed name is "Sol" whichever one is read.
		/// </summary>
		public static void Postfix(ref StarData __result)
		{
			__result.luminosity = __result.luminosity * 10.0f;
			__result.overrideName = "Sol";
			__result.name = "Sol";
		}
	}

	[HarmonyPatch(typeof(StarGen), "CreateStarPlanets")]
	public class StarGen_CreateStarPlanets
	{
		/// <summary>
		/// Rebuilds star.planets from star.seed alone, so the same seed gives the same system, and
		/// returns false so the original method does not run. Every random draw below is consumed
		/// in a fixed order, so reordering any of them changes every generated system.
		/// </summary>
		public static bool Prefix(GalaxyData galaxy, StarData star, GameDesc gameDesc) 
		{
			// Three draws are discarded, so the planet generator is seeded by the fourth value of
			// the star's sequence.
			DotNet35Random starRandom = new DotNet35Random(star.seed);
			starRandom.Next();
			starRandom.Next();
			starRandom.Next();
			DotNet35Random planetRandom = new DotNet35Random(starRandom.Next());
			double belt1Roll = planetRandom.NextDouble();
			double belt2Roll = planetRandom.NextDouble();
			// Belt radius scales fall in [0.9, 1.1).
			double belt1RadiusScale = planetRandom.NextDouble() * 0.2 + 0.9;
			double belt2RadiusScale = planetRandom.NextDouble() * 0.2 + 0.9;
			// The count covers moons as well as planets; pGas has ten entries, so raising it above
			// ten would index past the array.
			star.planetCount = 8;

			// Gas-giant chance by body slot i rises by 0.05 per slot, and slot 0 can never be a
			// gas giant.
			StarGen_CreateStarPlanets.pGas[0] = 0.00;
			StarGen_CreateStarPlanets.pGas[1] = 0.05;
			StarGen_CreateStarPlanets.pGas[2] = 0.10;
			StarGen_CreateStarPlanets.pGas[3] = 0.15;
			StarGen_CreateStarPlanets.pGas[4] = 0.20;
			StarGen_CreateStarPlanets.pGas[5] = 0.25;
			StarGen_CreateStarPlanets.pGas[6] = 0.30;
			StarGen_CreateStarPlanets.pGas[7] = 0.35;


			star.planets = new PlanetData[star.planetCount];
			int planetNumber = 0;
			int moonNumber = 0;
			// orbitAround is 0 while bodies orbit the star; otherwise it holds the planetNumber of
			// the host gas giant. orbitIndex is the next candidate star orbit.
			int orbitAround = 0;
			int orbitIndex = 1;
			for (int i = 0; i < star.planetCount; i++)
			{
				// These four draws happen for every body, moons included, so the sequence stays
				// aligned.
				int infoSeed = planetRandom.Next();
				int genSeed = planetRandom.Next();
				double gasRoll = planetRandom.NextDouble();
				double moonRoll = planetRandom.NextDouble();
				bool isGasGiant = false;
				if (orbitAround == 0)
				{
					planetNumber++;
					// The last body is never rolled as a gas giant, so any rolled gas giant has a
					// following slot that becomes its moon. A gas giant is pushed out to at least
					// orbit 3.
					if (i < star.planetCount - 1 && gasRoll < StarGen_CreateStarPlanets.pGas[i])
					{
						isGasGiant = true;
						if (orbitIndex < 3)
						{
							orbitIndex = 3;
						}
					}

					// Chooses this planet's orbit by randomly skipping orbits. Around star index
					// 0, reaching orbit 3 forces a gas giant there.
					while (true)
					{
						if (star.index == 0 && orbitIndex == 3)
						{
							isGasGiant = true;
							break;
						}
						// Remaining orbits are orbitIndex through 8. Skipping stops once the
						// orbits no longer outnumber the bodies left, so all bodies still fit.
						int remainingPlanets = star.planetCount - i;
						int remainingOrbits = 9 - orbitIndex;
						if (remainingOrbits <= remainingPlanets)
						{
							break;
						}
						// Example: i=5, orbitIndex=3 gives 3/6 = 0.5; lerping 15% toward 1 gives
						// 0.575, plus 0.01 is 0.585. Beyond orbit 3 the 45% lerp makes skipping
						// less likely.
						float chance = (float)remainingPlanets / remainingOrbits;
						if (orbitIndex > 3)
						{
							chance = Mathf.Lerp(chance, 1f, 0.45f) + 0.01f;
						}
						else
						{
							chance = Mathf.Lerp(chance, 1f, 0.15f) + 0.01f;
						}
						if (planetRandom.NextDouble() < chance)
						{
							break;
						}
						orbitIndex++;
					}
				}
				else
				{
					// A moon's number doubles as its orbit index around the host.
					moonNumber++;
					isGasGiant = false;
				}
				star.planets[i] = PlanetGen.CreatePlanet(galaxy, star, gameDesc.savedThemeIds, i, orbitAround, (orbitAround == 0) ? orbitIndex : moonNumber, (orbitAround == 0) ? planetNumber : moonNumber, isGasGiant, infoSeed, genSeed);
				// orbitIndex advances after every body, moons included.
				orbitIndex++;
				// Bodies after a gas giant become its moons, numbered from 1.
				if (isGasGiant)
				{
					orbitAround = planetNumber;
					moonNumber = 0;
				}
				// After each moon there is an 80% chance that the next body returns to orbiting
				// the star.
				if (moonNumber >= 1)
				{
					if (moonRoll < 0.8)
					{
						orbitAround = 0;
						moonNumber = 0;
					}
				}
			}
			// firstGasOrbit stays 0 when no generated body has type Gas.
			int firstGasOrbit = 0;
			for (int j = 0; j < star.planetCount; j++)
			{
				if (star.planets[j].type == EPlanetType.Gas)
				{
					firstGasOrbit = star.planets[j].orbitIndex;
					break;
				}
			}
			// orbitIndex only increases, so the last star-orbiting body in array order holds the
			// outermost orbit.
			int lastOrbit = 0;
			for (int k = 0; k < star.planetCount; k++)
			{
				if (star.planets[k].orbitAround == 0)
				{
					lastOrbit = star.planets[k].orbitIndex;
				}
			}
			int belt1Index = 0;
			if (firstGasOrbit > 0)
			{
				// The inner belt may occupy only the orbit just inside the first gas giant, and
				// only if no planet sits there. Its chance is 0.2 + 0.2 × orbit, so orbit 2 gives
				// 0.6 and orbit 4 gives 1.0.
				int candidateOrbit = firstGasOrbit - 1;
				bool orbitFree = true;
				for (int l = 0; l < star.planetCount; l++)
				{
					if (star.planets[l].orbitAround == 0 && star.planets[l].orbitIndex == firstGasOrbit - 1)
					{
						orbitFree = false;
						break;
					}
				}
				if (orbitFree && belt1Roll < 0.2 + candidateOrbit * 0.2)
				{
					belt1Index = candidateOrbit;
				}
			}
			int belt2Index;
			// Outer belt chances: 20% for lastOrbit+3, 20% for +2, 40% for +1, and 20% for no belt
			// (index 0).
			if (belt2Roll < 0.2)
			{
				belt2Index = lastOrbit + 3;
			}
			else if (belt2Roll < 0.4)
			{
				belt2Index = lastOrbit + 2;
			}
			else if (belt2Roll < 0.8)
			{
				belt2Index = lastOrbit + 1;
			}
			else
			{
				belt2Index = 0;
			}
			// A belt outer than none is pushed to at least orbit 5; for example, lastOrbit 2 with
			// a roll of 0.5 gives 3, which becomes 5.
			if (belt2Index != 0 && belt2Index < 5)
			{
				belt2Index = 5;
			}
			star.asterBelt1OrbitIndex = belt1Index;
			star.asterBelt2OrbitIndex = belt2Index;
			if (belt1Index > 0)
			{
				// Radii are set only for existing belts; with index 0 the radius field is not
				// written.
				star.asterBelt1Radius = StarGen.orbitRadius[belt1Index] * (float)belt1RadiusScale * star.orbitScaler;
			}
			if (belt2Index > 0)
			{
				star.asterBelt2Radius = StarGen.orbitRadius[belt2Index] * (float)belt2RadiusScale * star.orbitScaler;
			}

			return false;
		}

		/// <summary>
		/// Shared across calls and rewritten with the same values at the start of each one.
		/// </summary>
		private static readonly double[] pGas = new double[10];
	}


	// GenerateVeins
	[HarmonyPatch(typeof(PlanetAlgorithm), "GenerateVeins")]
	public class PlanetAlgorithm_GenerateVeins
    {
		/// <summary>
		/// Replaces vein generation and returns false even when the theme is missing. The lock on
		/// the planet serializes generation runs on the same planet.
		/// </summary>
		public static bool Prefix(PlanetAlgorithm __instance)
		{
			lock (__instance.planet)
			{
				ThemeProto themeProto = LDB.themes.Select(__instance.planet.theme);
				if (themeProto != null)
				{
					// Four draws are discarded; the fifth seeds the birth points and the sixth
					// seeds veinRandom. seedRandom is reused below for the star-type extra spots.
					DotNet35Random seedRandom = new DotNet35Random(__instance.planet.seed);
					seedRandom.Next();
					seedRandom.Next();
					seedRandom.Next();
					seedRandom.Next();
					int birthSeed = seedRandom.Next();
					DotNet35Random veinRandom = new DotNet35Random(seedRandom.Next());
					PlanetRawData data = __instance.planet.data;
					// Positions lie on the unit sphere, so 2.1 surface units are converted by
					// dividing by the radius; a radius of 200 gives 0.0105.
					float veinSpacing = 2.1f / __instance.planet.radius;
					VeinProto[] veinProtos = PlanetModelingManager.veinProtos;
					int[] veinModelIndexs = PlanetModelingManager.veinModelIndexs;
					int[] veinModelCounts = PlanetModelingManager.veinModelCounts;
					int[] veinProducts = PlanetModelingManager.veinProducts;
					// These arrays are indexed by EVeinType number. Theme arrays are copied
					// shifted by one so that theme entry 0 lands on type 1, and Math.Min keeps the
					// copy inside the destination.
					int[] veinSpots = new int[veinProtos.Length];
					float[] veinCounts = new float[veinProtos.Length];
					float[] veinOpacities = new float[veinProtos.Length];
					if (themeProto.VeinSpot != null)
					{
						Array.Copy(themeProto.VeinSpot, 0, veinSpots, 1, Math.Min(themeProto.VeinSpot.Length, veinSpots.Length - 1));
					}
					if (themeProto.VeinCount != null)
					{
						Array.Copy(themeProto.VeinCount, 0, veinCounts, 1, Math.Min(themeProto.VeinCount.Length, veinCounts.Length - 1));
					}
					if (themeProto.VeinOpacity != null)
					{
						Array.Copy(themeProto.VeinOpacity, 0, veinOpacities, 1, Math.Min(themeProto.VeinOpacity.Length, veinOpacities.Length - 1));
					}
					float rareExponent = 6f;
					if (__instance.planet.star.type == EStarType.WhiteDwarf)
					{
						// White dwarfs add spots to types 9 and 10: two each, plus one more per
						// consecutive 45% success, up to 11 more. Type 12 gets one plus
						// consecutive 50% successes.
						rareExponent = 6f;
						veinSpots[9]++;
						veinSpots[9]++;
						for (int j = 1; j < 12; j++)
						{
							if (seedRandom.NextDouble() >= 0.45f)
							{
								break;
							}
							veinSpots[9]++;
						}
						veinCounts[9] = 0.7f;
						veinOpacities[9] = 1f;
						veinSpots[10]++;
						veinSpots[10]++;
						for (int k = 1; k < 12; k++)
						{
							if (seedRandom.NextDouble() >= 0.45f)
							{
								break;
							}
							veinSpots[10]++;
						}
						veinCounts[10] = 0.7f;
						veinOpacities[10] = 1f;
						veinSpots[12]++;
						for (int l = 1; l < 12; l++)
						{
							if (seedRandom.NextDouble() >= 0.5)
							{
								break;
							}
							veinSpots[12]++;
						}
						veinCounts[12] = 0.7f;
						veinOpacities[12] = 0.3f;
					}
					else if (__instance.planet.star.type == EStarType.NeutronStar)
					{
						// Neutron stars and black holes add one type-14 spot, plus one per
						// consecutive 65% success.
						rareExponent = 6f;
						veinSpots[14]++;
						for (int m = 1; m < 12; m++)
						{
							if (seedRandom.NextDouble() >= 0.65f)
							{
								break;
							}
							veinSpots[14] += 1;
						}
						veinCounts[14] = 0.7f;
						veinOpacities[14] = 0.3f;
					}
					else if (__instance.planet.star.type == EStarType.BlackHole)
					{
						rareExponent = 6f;
						veinSpots[14]++;
						for (int n = 1; n < 12; n++)
						{
							if (seedRandom.NextDouble() >= 0.65f)
							{
								break;
							}
							veinSpots[14] += 1;
						}
						veinCounts[14] = 0.7f;
						veinOpacities[14] = 0.3f;
					}
					for (int rareIndex = 0; rareIndex < themeProto.RareVeins.Length; rareIndex++)
					{
						// RareSettings holds four floats per rare vein; entry +3 feeds both the
						// chance and the amount here.
						int rareVeinType = themeProto.RareVeins[rareIndex];
						float rareChance;
						if (__instance.planet.star.index != 0)
						{

							rareChance = themeProto.RareSettings[rareIndex * 4 + 3];
						}
						else
						{ 
							rareChance = themeProto.RareSettings[rareIndex * 4 + 3];
						}
							
						float rareAmount = themeProto.RareSettings[rareIndex * 4 + 3];
						// Raising 1-p to rareExponent boosts small values; p = 0.1 gives 1 - 0.9^6
						// ≈ 0.469.
						rareChance = 1f - Mathf.Pow(1f - rareChance, rareExponent);
						rareAmount = 1f - Mathf.Pow(1f - rareAmount, rareExponent);
						// Any positive chance adds twelve spots (one plus eleven) with no random
						// roll, and uses the boosted amount for both count and opacity.
						if (0f < rareChance)
						{
							veinSpots[rareVeinType]++;
							veinCounts[rareVeinType] = rareAmount;
							veinOpacities[rareVeinType] = rareAmount;
							for (int spotIndex = 1; spotIndex < 12; spotIndex++)
							{
								veinSpots[rareVeinType]++;
							}
						}
					}
					bool isBirthPlanet = __instance.planet.galaxy.birthPlanetId == __instance.planet.id;
					if (isBirthPlanet)
					{
						// The birth points must be generated here, because veinCenter and the
						// first two vein vectors read them below.
						__instance.planet.GenBirthPoints(data, birthSeed);
					}
					// Example: on the birth planet with a star coefficient of 1, resourceCoef = 2
					// × 5/3 ≈ 3.33.
					float resourceCoef = __instance.planet.star.resourceCoef * 2f;
					bool isInfiniteResource = GameMain.data.gameDesc.isInfiniteResource;
					if (isBirthPlanet)
					{
						resourceCoef *= 1.6666667f;
					}
					float amountScale = 1f;
					amountScale *= 1.1f;
					// The vector buffers belong to the algorithm instance and are reused, so they
					// are cleared before each run.
					Array.Clear(__instance.veinVectors, 0, __instance.veinVectors.Length);
					Array.Clear(__instance.veinVectorTypes, 0, __instance.veinVectorTypes.Length);
					__instance.veinVectorCount = 0;
					Vector3 veinCenter;
					// veinCenter biases placement of non-oil veins. On the birth planet it lies
					// toward the birth point at length 0.75. Elsewhere its direction is random,
					// with y compressed to [-0.5, 0.5), and its length falls in [0.2, 0.6).
					if (isBirthPlanet)
					{
						veinCenter = __instance.planet.birthPoint;
						veinCenter.Normalize();
						veinCenter *= 0.75f;
					}
					else
					{
						veinCenter.x = (float)veinRandom.NextDouble() * 2f - 1f;
						veinCenter.y = (float)veinRandom.NextDouble() - 0.5f;
						veinCenter.z = (float)veinRandom.NextDouble() * 2f - 1f;
						veinCenter.Normalize();
						veinCenter *= (float)(veinRandom.NextDouble() * 0.4 + 0.2);
					}
					// On the birth planet, the first two slots hold iron and copper at the birth
					// resource points.
					if (isBirthPlanet)
					{
						__instance.veinVectorTypes[0] = EVeinType.Iron;
						__instance.veinVectors[0] = __instance.planet.birthResourcePoint0;
						__instance.veinVectorTypes[1] = EVeinType.Copper;
						__instance.veinVectors[1] = __instance.planet.birthResourcePoint1;
						__instance.veinVectorCount = 2;
					}
					for (int typeNumber = 1; typeNumber < 15; typeNumber++)
					{
						if (__instance.veinVectorCount >= __instance.veinVectors.Length)
						{
							break;
						}
						EVeinType veinType = (EVeinType)typeNumber;
						int spotCount = veinSpots[typeNumber];
						if (spotCount > 1)
						{
							// Next(-1, 2) returns -1, 0 or 1, jittering any count above 1.
							spotCount += veinRandom.Next(-1, 2);
						}
						for (int spot = 0; spot < spotCount; spot++)
						{
							int attempts = 0;
							Vector3 position = Vector3.zero;
							bool found = false;
							// Up to 200 random tries per spot. A point is accepted if its height
							// is at least the radius (oil needs 0.5 more) and it lies no closer to
							// any placed vein than 14 spacings (10 for oil). With radius 200 the
							// non-oil limit is 0.147.
							while (attempts++ < 200)
							{
								position.x = (float)veinRandom.NextDouble() * 2f - 1f;
								position.y = (float)veinRandom.NextDouble() * 2f - 1f;
								position.z = (float)veinRandom.NextDouble() * 2f - 1f;
								if (veinType != EVeinType.Oil)
								{
									position += veinCenter;
								}
								position.Normalize();
								float height = data.QueryHeight(position);
								if (height >= __instance.planet.radius && (veinType != EVeinType.Oil || height >= __instance.planet.radius + 0.5f))
								{
									bool tooClose = false;
									float minDistanceFactor = (veinType == EVeinType.Oil) ? 100f : 196f;
									for (int other = 0; other < __instance.veinVectorCount; other++)
									{
										if ((__instance.veinVectors[other] - position).sqrMagnitude < veinSpacing * veinSpacing * minDistanceFactor)
										{
											tooClose = true;
											break;
										}
									}
									if (!tooClose)
									{
										found = true;
										break;
									}
								}
							}
							// A spot that fails all 200 tries is dropped.
							if (found)
							{
								__instance.veinVectors[__instance.veinVectorCount] = position;
								__instance.veinVectorTypes[__instance.veinVectorCount] = veinType;
								__instance.veinVectorCount++;
								if (__instance.veinVectorCount == __instance.veinVectors.Length)
								{
									break;
								}
							}
						}
					}
					data.veinCursor = 1;
					__instance.tmp_vecs.Clear();
					VeinData vein = default(VeinData);
					// Each vector grows a cluster of 2D offsets in the plane tangent to it,
					// spanned by right and forward.
					for (int groupIndex = 0; groupIndex < __instance.veinVectorCount; groupIndex++)
					{
						__instance.tmp_vecs.Clear();
						Vector3 center = __instance.veinVectors[groupIndex].normalized;
						EVeinType groupType = __instance.veinVectorTypes[groupIndex];
						int typeIndex = (int)groupType;
						Quaternion rotation = Quaternion.FromToRotation(Vector3.up, center);
						Vector3 right = rotation * Vector3.right;
						Vector3 forward = rotation * Vector3.forward;
						__instance.tmp_vecs.Add(Vector2.zero);
						// Next(20, 25) returns 20 to 24, so a count of 0.7 targets 14 to 17 veins.
						int veinTarget = Mathf.RoundToInt(veinCounts[typeIndex] * veinRandom.Next(20, 25));
						if (groupType == EVeinType.Oil)
						{
							veinTarget = 1;
						}
						float opacity = veinOpacities[typeIndex];
						if (isBirthPlanet && groupIndex < 2)
						{
							veinTarget = 6;
							opacity = 0.2f;
						}
						int rounds = 0;
						// Runs up to 20 rounds, each extending only the points present at the
						// round's start. A point within 6 of the origin gets a neighbor at unit
						// distance, biased outward. The neighbor is rejected if it lies within
						// √0.85 of any existing point, so the target may not be reached.
						while (rounds++ < 20)
						{
							int count = __instance.tmp_vecs.Count;
							for (int index = 0; index < count; index++)
							{
								if (__instance.tmp_vecs.Count >= veinTarget)
								{
									break;
								}
								if (__instance.tmp_vecs[index].sqrMagnitude <= 36f)
								{
									double angle = veinRandom.NextDouble() * Math.PI * 2.0;
									Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
									direction += __instance.tmp_vecs[index] * 0.2f;
									direction.Normalize();
									Vector2 item = __instance.tmp_vecs[index] + direction;
									bool overlaps = false;
									for (int other = 0; other < __instance.tmp_vecs.Count; other++)
									{
										if ((__instance.tmp_vecs[other] - item).sqrMagnitude < 0.85f)
										{
											overlaps = true;
											break;
										}
									}
									if (!overlaps)
									{
										__instance.tmp_vecs.Add(item);
									}
								}
							}
							if (__instance.tmp_vecs.Count >= veinTarget)
							{
								break;
							}
						}
						float coef = resourceCoef;
						if (groupType == EVeinType.Oil)
						{
							coef = Mathf.Pow(resourceCoef, 0.5f);
						}
						// Example: opacity 0.2 with coef 3.33 gives a base of about 66667 and a
						// spread of 15000, so amounts range from 51667 to 81667 before the ×1.1
						// scale. A base of 1000 would get a spread of 937.
						int baseAmount = Mathf.RoundToInt(opacity * 100000f * coef);
						if (baseAmount < 20)
						{
							baseAmount = 20;
						}
						int spread = (baseAmount < 16000) ? Mathf.FloorToInt(baseAmount * 0.9375f) : 15000;
						int minAmount = baseAmount - spread;
						int maxAmount = baseAmount + spread + 1;
						for (int vecIndex = 0; vecIndex < __instance.tmp_vecs.Count; vecIndex++)
						{
							Vector3 offset = (__instance.tmp_vecs[vecIndex].x * right + __instance.tmp_vecs[vecIndex].y * forward) * veinSpacing;
							vein.type = groupType;
							// Group indices start at 1.
							vein.groupIndex = (short)(groupIndex + 1);
							vein.modelIndex = (short)veinRandom.Next(veinModelIndexs[typeIndex], veinModelIndexs[typeIndex] + veinModelCounts[typeIndex]);
							vein.amount = Mathf.RoundToInt(veinRandom.Next(minAmount, maxAmount) * amountScale);
							if (groupType != EVeinType.Oil)
							{
								vein.amount = Mathf.RoundToInt(vein.amount * DSPGame.GameDesc.resourceMultiplier);
							}
							
							if (vein.amount < 1)
							{
								vein.amount = 1;
							}
							if (isInfiniteResource && vein.type != EVeinType.Oil)
							{
								vein.amount = 1000000000;
							}
							vein.productId = veinProducts[typeIndex];
							vein.pos = center + offset;
							if (vein.type == EVeinType.Oil)
							{
								vein.pos = __instance.planet.aux.RawSnap(vein.pos);
							}
							vein.minerCount = 0;
							// The vein is moved onto the terrain surface, and any vegetation at
							// that point is erased. When the planet has a water item, veins below
							// the radius are not added.
							float surfaceHeight = data.QueryHeight(vein.pos);
							data.EraseVegetableAtPoint(vein.pos);
							vein.pos = vein.pos.normalized * surfaceHeight;
							if (__instance.planet.waterItemId == 0 || surfaceHeight >= __instance.planet.radius)
							{
								data.AddVeinData(vein);
							}
						}
					}
					__instance.tmp_vecs.Clear();
				}
			}
			return false;
		}
    }
}
