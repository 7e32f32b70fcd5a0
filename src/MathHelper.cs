using UnityEngine;
public class MathHelper : MonoBehaviour 
{
	
	public static float standardUpdateInterval = 0.033333335f;
	
	//get the cosine weighted percentage of a current value in a range between two values
	//cosine comes before weighting due to the value->angle conversion
	
	public static float GetSmoothRangePercentage(float lowVal, float highVal, float curVal)
	{
		if(curVal > highVal)
		{
			return 1;
		}
		if(curVal < lowVal)
		{
			return 0;
		}
		
		
		// This is 1 at lowVal and 0 at highVal, so the cosine below maps it back so that 0 means
		// low and 1 means high.
		float normVal = (highVal-curVal)/(highVal-lowVal);
		
		normVal = Mathf.Cos(Mathf.PI*(normVal))/2 + 0.5f;
		
		return normVal;
	}
	
	//get the linear percentage of a value in a range, no weighting is performed
	public static float GetRangePercentage(float lowVal, float highVal, float curVal)
	{
		if(curVal > highVal)
		{
			return 1;
		}
		if(curVal < lowVal)
		{
			return 0;
		}
		
		// Example: low 0, high 10, cur 2.5 gives 1 - 0.75 = 0.25.
		float normVal = 1-((highVal-curVal)/(highVal-lowVal));
		
		return normVal;
	}
	
	/// <summary>
	/// Only digits and uppercase A to F are recognised. Any other character, including lowercase,
	/// returns -1.
	/// </summary>
	public static int ReadHexCharValue(char hex)
	{
		if(hex=='0')
		{
			return 0;
		}
		if(hex=='1')
		{
			return 1;
		}
		if(hex=='2')
		{
			return 2;
		}
		if(hex=='3')
		{
			return 3;
		}
		if(hex=='4')
		{
			return 4;
		}
		if(hex=='5')
		{
			return 5;
		}
		if(hex=='6')
		{
			return 6;
		}
		if(hex=='7')
		{
			return 7;
		}
		if(hex=='8')
		{
			return 8;
		}
		if(hex=='9')
		{
			return 9;
		}
		if(hex=='A')
		{
			return 10;
		}
		if(hex=='B')
		{
			return 11;
		}
		if(hex=='C')
		{
			return 12;
		}
		if(hex=='D')
		{
			return 13;
		}
		if(hex=='E')
		{
			return 14;
		}
		if(hex=='F')
		{
			return 15;
		}
		
		return -1;
	}
	
	//converts a hexadecimal color code into a Unity Color value
	//works on regular 6 character hexadecimal colors
	//expects just the hexadecimal code (e.g. "FFFFFF" or "3434A1"
	public static Color ReadHexColor(string colorString)
	{
		Color color;
		
		// Example: "3434A1" gives r = 3*16+4 = 52, then 52/255.
		color.r = ReadHexCharValue(colorString[0])*16 + ReadHexCharValue(colorString[1]);
		color.g = ReadHexCharValue(colorString[2])*16 + ReadHexCharValue(colorString[3]);
		color.b = ReadHexCharValue(colorString[4])*16 + ReadHexCharValue(colorString[5]);
		
		
		color.r /= 255;
		color.g /= 255;
		color.b /= 255;
		
		// The code has no alpha, so the colour is opaque.
		color.a = 1;
		
		return color;
	}
	
	private int GetWeightedRandomValue(int[] weightedIndexes, int maxValue, int weightedMaxVal)
	{
		int val = (int)(UnityEngine.Random.value*weightedMaxVal);
		int returnVal = -1;
		
		bool valChosen = false;
		
		
		// This branch is taken with probability about 1/weightedMaxVal and picks uniformly among
		// weightedIndexes.
		if(val<1)//weighted indexes
		{
			int randVal = (int)(UnityEngine.Random.value*weightedIndexes.Length);
			if(randVal == weightedIndexes.Length)
			{
				randVal = 0;
			}
			returnVal = weightedIndexes[randVal];
			valChosen = true;
		}
		
		while(!valChosen)
		{
			bool match = true;
			returnVal = (int)Mathf.Floor(UnityEngine.Random.value*maxValue);
			
			// Random.value can be exactly 1, and that case wraps to 0.
			if(returnVal == maxValue)
			{
				returnVal = 0;
			}
				
			// Any value found in weightedIndexes is rejected and redrawn, so the loop only returns
			// unweighted values.
			for(int i=0; i<weightedIndexes.Length; i++)
			{
				if(returnVal == weightedIndexes[i])
				{
					match = false;
				}
			}
				
			if(match)
			{
				valChosen = true;
			}
		}
			
		return returnVal;
	}
}
