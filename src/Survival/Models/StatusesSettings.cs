/*
 * Asset holding status settings; GetSetting returns the first entry whose uid matches and throws
 * when none does.
 */
using System.Linq;
using UnityEngine;

namespace Survival.Models
{
	[CreateAssetMenu(menuName = "Survival/StatusesSettings", fileName = "StatusesSettings")]
	public partial class StatusesSettings : ScriptableObject
	{
		[SerializeField] private Status.Settings[] _settings;

		public Status.Settings[] Settings
		{
			get { return _settings; }
		}

		public Status.Settings GetSetting(string uid)
		{
			return _settings.First(s => s.Uid == uid);
		}
	}
}
