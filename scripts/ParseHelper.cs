/*
 * Static helpers that turn loosely typed values into numbers. A null value or any conversion
 * exception gives zero instead of an error, and decimal and double results are rounded, by default
 * to 2 places.
 */
using System;
using UnityEngine;

public class ParseHelper : MonoBehaviour {
	void Start () {
	
	}

	void Update () {
	
	}

	/// <summary>
	/// Parses the string value into decimal
	/// </summary>
	/// <returns>The todecimal.</returns>
	/// <param name="value">Value.</param>
	/// <param name="mentissaCount">Mentissa count.</param>
	public static decimal ParseToDecimal(System.Object value, int mentissaCount = 2){
		try{
			if (value != null) {
				// For example, "3.14159" gives 3.14, and "abc" throws inside the try and gives 0.
				decimal mentissa = Convert.ToDecimal (value);

				return Math.Round (mentissa, mentissaCount);
			}

			return decimal.Zero;
		}catch{
			return decimal.Zero;
		}
	}

	public static double ParseToDouble(System.Object value, int mentissaCount = 2){
		try{
			if (value != null) {
				double mentissa = System.Convert.ToDouble (value);

				return System.Math.Round (mentissa, mentissaCount);
			}

			return 0;
		}catch{
			return 0;
		}
	}

	public static double ParseToMeter(System.Object KM){
		try{
			if (KM != null) {
				// A fraction is kept, so 2.6 as a double or as the string "2.6" gives 2600.
				return ParseToDouble ((System.Convert.ToDouble (KM) * 1000), 2);
			}

			return 0;
		}catch(Exception){
			return 0;
		}
	}

	public static double ParseToKM(System.Object Meter){
		try{
			if (Meter != null) {
				// The value is read as an int, divided by 1000 and rounded to 2 places. 2500 gives
				// 2.5 and then 3 after the ceiling; 1 gives 0.001, which rounds to 0 and stays 0.
				double Kilometers = ParseToDouble ((ParseToInt32 (Meter) / 1000d), 2);

                Kilometers = Math.Ceiling(Kilometers);
				return Kilometers;
			}

			return 0;
		}catch(Exception){
			return 0;
		}
	}


	public static int ParseToInt32(System.Object value){
		try{
			if (value != null) {
				return System.Convert.ToInt32 (value);
			}

			return 0;
		}catch{
			return 0;
		}
	}

	public static long ParseToLong(System.Object value){
		try{
			if (value != null) {
				return System.Convert.ToInt64 (value);

			}

			return 0;
		}catch{
			return 0;
		}
	}
}
