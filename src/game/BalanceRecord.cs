/*
 * Holds running income and expense amounts keyed by BalanceRecordType, starting at zero for every
 * enum value. Serialize writes each dictionary as its count followed by its values, without keys,
 * and Deserialize reads them back in that order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using kairo.unity.util;
using UnityEngine;

namespace game
{
	public class BalanceRecord
	{
		public Dictionary<BalanceRecordType, long> incomes_;
		public Dictionary<BalanceRecordType, long> expenses_;

		public BalanceRecord()
		{
			incomes_  = new Dictionary<BalanceRecordType, long>();
			expenses_ = new Dictionary<BalanceRecordType, long>();
			
			// Every enum value gets a zero entry, so looking up any type finds one.
			Array enumArr = Enum.GetValues(typeof(BalanceRecordType));
			foreach (BalanceRecordType type in enumArr)
			{
				incomes_.Add(type, 0L);
				expenses_.Add(type, 0L);
			}
		}

		/// <summary>
		/// Serialize the specified stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		public void Serialize(java.io.OutputStream stream)
		{
			// incomes_
			StreamUtil.WriteInt(stream, incomes_.Count);
			foreach (var elem in incomes_)
			{
				StreamUtil.WriteLong(stream, elem.Value);
			}

			// expenses_
			StreamUtil.WriteInt(stream, expenses_.Count);
			foreach (var elem in expenses_)
			{
				StreamUtil.WriteLong(stream, elem.Value);
			}
		}

		/// <summary>
		/// Deserialize the specified stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		public void Deserialize(java.io.InputStream stream)
		{
			// incomes_
			incomes_ = new Dictionary<BalanceRecordType, long>();
			int incomesNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < incomesNum; ++i)
			{
				long income = StreamUtil.ReadLong(stream);
				// Keys are rebuilt from position: the i-th value read goes under the enum value
				// numbered i, so the second income lands under Rent.
				incomes_.Add((BalanceRecordType)i, income);
			}
			
			// expenses_
			expenses_ = new Dictionary<BalanceRecordType, long>();
			int expensesNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < expensesNum; ++i)
			{
				long expense = StreamUtil.ReadLong(stream);
				expenses_.Add((BalanceRecordType)i, expense);
			}
		}
	}
}
