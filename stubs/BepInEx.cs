// Stand-in for the BepInEx mod loader: only the plugin attribute and base class that the plugin uses.
// The loader itself is not rebuilt; the example does its part (read the attribute, create the plugin, call Awake).
using System;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string guid, string name, string version)
		{
			Name = name;
			Version = version;
		}

		public string Name { get; }
		public string Version { get; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
	}
}
