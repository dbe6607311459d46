/*
 * Serializable save record of the player's position, progress, survival stats, containers, items
 * and recipes. PlayerManager stores it under "Player.Data", and TutorialManager reads and sets
 * IsDoneTutorial.
 */
using System;
using System.Collections.Generic;
using Containers.Models;
using Survival;
using Survival.Controllers;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace Save.Models
{
	[Serializable]
	public class PlayerJson
	{
		public Vector3 Position;
		public int Points;
		public int Level;
		public float CurrentExpirience;
		public int Dublon;
		/// <summary>
		/// When true, the tutorial starts from index 8 instead of 0.
		/// </summary>
		public bool IsDoneTutorial;
		public bool IsDie;
		public RespawnType RespawnType;
		public string Death;
		
		public int Hunger;
		public int Health;
		public int Thirst;
		public float HungerTimer;
		public float ThirstTimer;
		
		public int HungerStep;
		public int HealthStep;
		public int ThirstStep;
		
		public List<StorageJson> Containers;

		public string[] UidEntries;
		public LongEntry[] Entries;
		
		public List<Ingredient> SavedItems;
		
		public float TotalPlayerTime;
		public float CurrentWorldTime;
		
		/// <summary>
		/// Only this list is initialized, so a fresh record from Create has empty Recipes but null
		/// Containers, Entries and SavedItems.
		/// </summary>
		public List<string> Recipes = new List<string>();
	}
}
