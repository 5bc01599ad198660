/*
 * Packs two decimal digits into one byte: the ones digit is CharNum and the tens digit is EquNum,
 * e.g. 47 gives 7 and 4.
 */
using UnityEngine;
using System;

[Serializable]
public class RADP {
	public byte data;

	public RADP() {

	}
	public RADP(byte data) {
		this.data = data;
	}

	public override string ToString() {
		return string.Format ("CharNum: {0}\nEquNum: {1}", getCharNum(),getEquNum());
	}

	public int getCharNum() {
		return data/1%10;
	}

	public int getEquNum() {
		return data/10%10;
	}

	public void setCharNum(int i) {
		// This replaces only the ones digit, so 47 with i = 3 gives 47 - 7 + 3 = 43.
		data = (byte) (data - data%10 + i%10);
	}

	public void setEquNum(int i) {
		data = (byte) (data - data/10%10*10 + i*10%100);
	}

	public static int getCharNum(byte[] b) {
		RADP temp = null;
		try {
			temp = Util.ByteArrayToObject(b) as RADP;
		}
		catch(System.Exception) {
			// Falls back to 1 when deserialization throws.
			return 1;
		}
		return temp.getCharNum();
	}

	public static int getEquNum(byte[] b) {
		RADP temp = null;
		try {
		temp = Util.ByteArrayToObject(b) as RADP;
		}
		catch(System.Exception) {
			return 0;
		}
		return temp.getEquNum();
	}
}
