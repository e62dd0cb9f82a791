using game;
using game.data;
using libLocal;
using System;
using UnityEngine;
using MonsterLove.StateMachine;
using num = System.Double;
using util;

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
