using System;
using System.Collections.Generic;
using kairo.unity.util;
using UnityEngine;

using java.io;

namespace game
{
/// 決算種別(表情報)
public enum BalanceRecordType
{
	Construction,      //!< 建設費(費用)
	Rent,              //!< 賃料(収入)
	Sales,             //!< 売上(収入)
	Advertisement,     //!< 店広告(収入)
	Staff,             //!< 従業員給料(費用)
	TaxOffice,         //!< 税務署・固定資産税(費用)
	Payoff,            //!< 未払費用(費用)
	ProductPurchase,   //!< 商品仕入(費用)
	Maintenance,       //!< 店メンテ料(費用)
	DepositIncome,     //!< 預り金(収入)
	DepositRefund,     //!< 預り金返済(支払)
	InterestDecrease	       //!< 価値減少
};

/// 決算期間(表)
public enum BalanceRecordPeriod
{
	Hour,    //!< 時間枠で操作する、経過を見る
	Daily,   //!< 1日、
	Monthly, //!< 1か月、月額は1ヶ月ごとに支払う
	Yearly	 //!< 1年、
};

	public class BalanceRecordManager
	{
		private static BalanceRecordManager instance_;

		private Dictionary<BalanceRecordPeriod, BalanceRecord> balanceRecords_;

		/// <summary>
		/// 月ごとの収益
		/// </summary>
		private int [] profits_;
		
		private BalanceRecordManager()
		{
			Init();
		}
		static BalanceRecordManager()
		{
			instance_ = new BalanceRecordManager();
		}
		public static BalanceRecordManager GetInstance()
		{
			return instance_;
		}
		public void Init()
		{
			balanceRecords_ = new Dictionary<BalanceRecordPeriod, BalanceRecord>();

			Array enumArr = Enum.GetValues(typeof(BalanceRecordPeriod));
			foreach (BalanceRecordPeriod type in enumArr)
			{
				balanceRecords_.Add(type, new BalanceRecord());
			}

			profits_ = new int[12];
		}

		/// <summary>
		/// 収入を足していく
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="type">Type.</param>
		/// <param name="income">Income.</param>
		public void AddIncome(BalanceRecordPeriod period,
		                      BalanceRecordType type,
		                      long               income)
		{
			balanceRecords_[period].incomes_[type] += income;
		}
		/// <summary>
		/// 収入を取得する
		/// </summary>
		/// <returns>The income.</returns>
		/// <param name="period">Period.</param>
		/// <param name="type">Type.</param>
		public long GetIncome(BalanceRecordPeriod period,
		                      BalanceRecordType type)
		{
			return balanceRecords_[period].incomes_[type];
		}
		/// <summary>
		/// 収入をリセットする
		/// </summary>
		/// <param name="period">Period.</param>
		public void ResetIncome(BalanceRecordPeriod period)
		{
			Dictionary<BalanceRecordType, long> incomes = balanceRecords_[period].incomes_;
			for (int i = 0; i < incomes.Count; ++i)
			{
				incomes[(BalanceRecordType)i] = 0;
			}
		}
		/// <summary>
		/// 収入小計を算出
		/// </summary>
		/// <returns>The income subtotal.</returns>
		/// <param name="period">Period.</param>
		public long ComputeIncomeSubtotal(BalanceRecordPeriod period)
		{
			// incomesなら合計を足す
			long subtotal = 0;

			foreach (var elem in balanceRecords_[period].incomes_)
			{
				subtotal += elem.Value;
			}
			
			return subtotal;
		}
		/// <summary>
		/// 支出
		/// </summary>
		/// <param name="period">Period.</param>
		/// <param name="type">Type.</param>
		public void AddExpense(BalanceRecordPeriod period,
		                     BalanceRecordType type,
		                     long               expense)
		{
			balanceRecords_[period].expenses_[type] += expense;
		}
		/// <summary>
		/// 支出を取得する
		/// </summary>
		/// <returns>The Expense.</returns>
		/// <param name="period">Period.</param>
		/// <param name="type">Type.</param>
		public long GetExpense(BalanceRecordPeriod period,
		                      BalanceRecordType type)
		{
			return balanceRecords_[period].expenses_[type];
		}
		/// <summary>
		/// 支出をリセットする
		/// </summary>
		/// <param name="period">Period.</param>
		public void ResetExpense(BalanceRecordPeriod period)
		{
			Dictionary<BalanceRecordType, long> expenses = balanceRecords_[period].expenses_;
			for (int i = 0; i < expenses.Count; ++i)
			{
				expenses[(BalanceRecordType)i] = 0;
			}
		}
		/// <summary>
		/// 支払い小計を算出
		/// </summary>
		/// <returns>The Expense subtotal.</returns>
		/// <param name="period">Period.</param>
		public long ComputeExpenseSubtotal(BalanceRecordPeriod period)
		{
			long subtotal = 0;
			
			foreach (var elem in balanceRecords_[period].expenses_)
			{
				subtotal += elem.Value;
			}
			
			return subtotal;
		}

		/// <summary>
		/// 合計額
		/// </summary>
		/// <returns>The total.</returns>
		public long ComputeTotal(BalanceRecordPeriod period)
		{
			long subtotal = ComputeIncomeSubtotal(period);
			long expense  = ComputeExpenseSubtotal(period);
			
			return subtotal - expense;
		}

		public void RecordProfit(int month)
		{
			// 月間収益なので、月間から算出
			profits_[month] = (int)ComputeTotal(BalanceRecordPeriod.Monthly);
		}
		
		public int GetProfit(int month)
		{
			return profits_[month];
		}

		public void ResetProfits()
		{
			for (int i = 0; i < profits_.Length; ++i)
			{
				profits_[i] = 0;
			}
		}

		/// <summary>
		/// Serialize the specified stream.
		/// </summary>
		public byte[] Serialize()
		{
			ByteArrayOutputStream stream = new ByteArrayOutputStream();

			// 収支構造
			StreamUtil.WriteInt(stream, balanceRecords_.Count);
			foreach (var pair in balanceRecords_)
			{
				BalanceRecord balanceRecord = pair.Value;
				balanceRecord.Serialize(stream);
			}

			// 月間平均収益
			/// @note long型は無理らしいので、intに置き換え
			StreamUtil.WriteArray(stream, profits_, 4);

			return stream.ToByteArray();
		}

		/// <summary>
		/// Deserialize the specified stream.
		/// </summary>
		/// <param name="data">Data.</param>
		public void Deserialize(byte [] data)
		{
			ByteArrayInputStream stream = new ByteArrayInputStream(data);

			balanceRecords_ = new Dictionary<BalanceRecordPeriod, BalanceRecord>();
			int balanceRecordNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < balanceRecordNum; ++i)
			{
				BalanceRecord balanceRecord = new BalanceRecord();
				
				balanceRecord.Deserialize(stream);

				balanceRecords_.Add((BalanceRecordPeriod)i, balanceRecord);
			}
			
			// 月間平均収益
			/// @note long型は無理らしいので、intに置き換え
			profits_ = StreamUtil.ReadArray<int[]>(stream, 4);
		}
	}
}
