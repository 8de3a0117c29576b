/*
 * Sums entry 0 of the player's income and expense arrays and shows both sums and their difference
 * in thousands of dollars; Start fills the texts, and updateView refreshes them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Monthly report: income, expenses and profit of the last month (in thousands).
/// </summary>
public class ReportVC : BaseObject
{
	public Text textIncome;
	public Text textExpense;
	public Text textProfit;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.iReportVC = this;
	}

	void Start()
	{
		updateView();
	}

	public void updateView()
	{
		Global.user user = ij.User;

		// The cast to long makes each later addition 64-bit, so a large total does not overflow
		// int.
		long income = (long)user.passenger_income[0] + user.cargo_income[0] + user.subbiz_income[0] + user.airport_income[0];
		long expense = (long)user.personal_exp[0] + user.fuel_exp[0] + user.invest_exp[0] + user.slot_exp[0] + user.office_exp[0]
			+ user.facility_exp[0] + user.maintenance_exp[0] + user.lease_exp[0] + user.alliance_exp[0] + user.tax_exp[0]
			+ user.insurance_exp[0];

		textIncome.text = "$" + income.currency() + "K";
		textExpense.text = "$" + expense.currency() + "K";
		textProfit.text = "$" + (income - expense).currency() + "K";
	}
}
