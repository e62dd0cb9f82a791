/*
 * Empty class: it holds no fields and its constructor does nothing.
 */
using game;
using data;
using System;
using UnityEngine;
using num = System.Double;

namespace game
{
	/// <summary>
	/// 挙動の基底クラス
	/// </summary>
	public class Behaviour
	{
	    public Behaviour()
		{
		}
	}
}
