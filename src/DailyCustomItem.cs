/*
 * Plain data pairing a date string with a description string.
 */
using UnityEngine;

public class DailyCustomItem
{
	public	string	Date;
	public	string	Description;

	public DailyCustomItem(string theDate, string theDescription)
	{
		Date = theDate;
		Description = theDescription;
	}
}
