/*
 * Groups inspector-edited string lists (skins, hairs, armour, weapon) under named entries, and
 * publishes the component through a static Instance assigned in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Characters.Generator
{
	public class GeneratorSettings : MonoBehaviour
	{
		[Serializable]
		public class SettingsClass
		{
			public string Name = "Male";
			public List<string> Skins = new List<string> ();
			public List<string> Hairs = new List<string> ();
			public List<string> Armour = new List<string> ();
			public List<string> Weapon = new List<string> ();
		}

		public List<SettingsClass> Settings = new List<SettingsClass> ();

		public static GeneratorSettings Instance { get; set; }

		void Awake()
		{
			// With several of these components, the last one to wake wins, and Instance stays null
			// until one has woken.
			Instance = this;
		}
	}
}
