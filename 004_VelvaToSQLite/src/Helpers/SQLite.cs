/*
 * Casts the given ISmartApp to SmartApp, then returns the SQLiteGC product value.
 */
using VelvaTo.SQLite.Interfaces;

namespace VelvaTo.SQLite.Helpers
{
	public static class SQLite
	{
		public static SmartApp.SageProduct GetSageProduct(ISmartApp smartAppInterface)
		{
			SmartApp smartApp = (SmartApp)smartAppInterface;
			return SmartApp.SageProduct.SQLiteGC;
		}
	}
}
