/*
 * Maps an int key to each number's position, scale and value.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class NumbersModel
{
	public Dictionary<int,NumberModel> Numbers = new Dictionary<int,NumberModel>();
	
	[Serializable]
	public class NumberModel
	{
		public float PositionX;
		public float PositionY;
		public float Scale;
		public int Number;
	}
}
