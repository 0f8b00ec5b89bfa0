/*
 * Card factory kinds numbered 0 (Player) to 3 (OpenBooster).
 */
using LansaRen.Cangkulan.Model;
using UnityEngine;

namespace LansaRen.Cangkulan.View
{
	public enum CardFactoryType
	{
		Player,
		Other,
		Grouping,
		OpenBooster
	}
}
