/*
 * Formats a birthday typed into the attached InputField as year-month-day on each edit. It splits
 * the text on dashes, cuts the parts to four, two and two characters, and clamps complete parts to
 * plausible values. It then writes the joined text back and adds a dash after a finished year or
 * month while the user types forward. previousTextLength holds the text length after the last
 * edit, so a deletion does not get a dash put back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BirthdayUIHelper : MonoBehaviour {

	InputField birthdayInput;

	int previousTextLength;

	// Use this for initialization
	void Start () {
		birthdayInput = GetComponent<InputField>();

		birthdayInput.onValueChanged.AddListener((string textValue) => {
			BirthdayUpdated();
		});
	}

	/// <summary>
	/// Trimming runs before clamping, so an overlong part such as 19905 becomes 1990 and is still
	/// clamped. The text is rewritten before AddDashes, so the dash follows the corrected value.
	/// </summary>
	private void BirthdayUpdated()
	{
		CancelErrors();

		string[] splitValues =  birthdayInput.text.Split('-');

		TrimDateLength(splitValues);
		CheckDateValidity(splitValues);

		birthdayInput.text = string.Join("-", splitValues);

		AddDashes(splitValues);

		previousTextLength = birthdayInput.text.Length;
	}

	void TrimDateLength(string[] splitValues)
	{
		if (splitValues.Length >= 1 && splitValues[0].Length > 4)
		{
			splitValues[0] = splitValues[0].Substring(0, 4);
		}

		if (splitValues.Length >= 2 && splitValues[1] != null && splitValues[1].Length > 2)
		{
			splitValues[1] = splitValues[1].Substring(0, 2);
		}

		if (splitValues.Length >= 3 && splitValues[2] != null && splitValues[2].Length > 2)
		{
			splitValues[2] = splitValues[2].Substring(0, 2);
		}
	}

	void AddDashes(string[] splitValues)
	{
		// Dashes are added only while the text grows. When backspace turns 1990- into 1990,
		// previousTextLength is 5, which is not less than 4, so the dash is not re-added.
		if (splitValues.Length == 1 && splitValues[0].Length == 4)
		{
			if (birthdayInput.text.Length - 1 != birthdayInput.text.LastIndexOf('-')
				&& previousTextLength < birthdayInput.text.Length)
			{
				birthdayInput.text += "-";
				birthdayInput.MoveTextEnd(false);	// false = don't select last character
			}
		}

		if (splitValues.Length == 2 && splitValues[1].Length == 2)
		{
			if (birthdayInput.text.LastIndexOf('-') != birthdayInput.text.Length - 1
				&& previousTextLength < birthdayInput.text.Length)
			{
				birthdayInput.text += "-";
				birthdayInput.MoveTextEnd(false);	// false = don't select last character
			}
		}
	}

	void CheckDateValidity(string[] splitValues)
	{
		if (splitValues.Length >= 1 && splitValues[0].Length == 4)
		{
			int year = int.Parse(splitValues[0]);
			int threshold = 1900;

			// A year after the current one becomes the current year, and one below 1900 becomes
			// 1901; for example, 1850 becomes 1901.
			if (year > System.DateTime.Today.Year)
			{
				splitValues[0] = System.DateTime.Today.Year.ToString();
			}
			else if (year < threshold)
			{
				splitValues[0] = (threshold+1).ToString();
			}
		}
		if (splitValues.Length >= 2 && splitValues[1].Length == 2)
		{
			// A month from 13 to 99 becomes 12 and 00 becomes 01; days work the same way, with 31
			// as the top.
			int month = int.Parse(splitValues[1]);
			if (month > 12)
			{
				splitValues[1] = "12";
			}
			else if (month == 0)
			{
				splitValues[1] = "01";
			}
		}
		if (splitValues.Length >= 3 && splitValues[2].Length == 2)
		{
			int day = int.Parse(splitValues[2]);
			if (day > 31) // could be improved by checking the current month.
			{
				splitValues[2] = "31";
			}
			else if (day == 0)
			{
				splitValues[2] = "01";
			}
		}
	}

	/// <summary>
	/// Clears the red error state, marked by a red placeholder, as soon as the user edits again.
	/// </summary>
	private void CancelErrors()
	{
		if (birthdayInput.placeholder.color == Color.red)
		{
			birthdayInput.placeholder.color = Color.black;
			birthdayInput.textComponent.color = Color.black;
		}
	}

}
