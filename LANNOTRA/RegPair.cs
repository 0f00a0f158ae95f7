using System;

namespace LANNOTRA
{
	/// <summary>
	/// 提供同一ioF对象共享
	/// </summary>
	public class RegPair : IComparable<RegPair>
	{
		private string _key;
		private int _value;

		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}
		public int Val
		{
			get { return _value; }
			set { this._value = value; }
		} 

		public int CompareTo(RegPair comparePart)
		{
			// A null value means that this object is greater.
			if (comparePart == null)
				return 1;
			else
				return this.Val.CompareTo(comparePart.Val);
		}
	}
}
