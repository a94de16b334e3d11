/*
 * Stores a float as a 32-bit unsigned fixed-point value with 16 fractional bits, using an offset
 * of 2^30 in place of a sign. The value can be split into the four bytes of a Color32, written to
 * a texture and rebuilt. UnitTest round-trips a list of floats and raw values through the color
 * form and logs the results.
 */
using UnityEngine;

public class FixedPoint {
	
	const int underbits = 16;
	const int signbits = 30;
	/// <summary>
	/// underc is 2^16, so one unit is 65536 steps, and signc is 2^30. epsilon is 1/65536, the
	/// smallest step.
	/// </summary>
	const uint underc = 65536;
	const uint signc = 1073741824;
	const int signc_i = 1073741824;
	const float epsilon = 0.00001525878906f;
	
	public uint data;

	public FixedPoint(float f){
		data = FixedPoint.FromFloat(f);
	}

	FixedPoint(uint d) {
		data = d;
	}
	
	public static uint FromFloat(float f){
		// Scales by 65536, truncating toward zero, then adds the offset: 0.5 becomes 32768 +
		// 1073741824 = 1073774592. Floats from -16384 up to just under 16384 keep the sum within
		// int range.
		int fi = (int) (f*underc);
		fi += signc_i;
		return (uint) fi;
	}
	
	public static float ToFloat(uint v){
		// Subtracting the offset with unsigned wraparound and reading the result as an int
		// restores the sign, so data 0 gives -16384.
		v -= signc;
		int i = (int) v;
		return i/ (float) underc;
	}
	
	public float ToFloat() { 
		return FixedPoint.ToFloat(this.data); 
	}
	
	public static Color32 ToColor32(FixedPoint i){
		// In the color, r holds bits 16-23, g bits 8-15, b bits 0-7 and a the top byte. For 0.5
		// (0x40008000) this gives r 0, g 128, b 0, a 64.
		return new Color32((byte)((i.data & 0x00FF0000)>>16),
		                   (byte)((i.data & 0x0000FF00)>>8),
		                   (byte)((i.data & 0x000000FF)),
		                   (byte)((i.data & 0xFF000000)>>24));
	}
	
	public static FixedPoint FromColor32(Color32 c){
		uint d = 0;
		// Reverses ToColor32's byte placement exactly.
		d += ((uint)c.r << 16);
		d += ((uint)c.g << 8);
		d += ((uint)c.b);
		d += ((uint)c.a << 24);
		return new FixedPoint(d);
	}
	
	public Color32 ToColor32(){
		return FixedPoint.ToColor32(this);
	}
	
	public static void UnitTest(){
		string buf = "[Fixed Point datatype unittest]\n";
		buf += string.Format("underc:{0}, signc:{1} signc_i:{2}, episilon:{3}\n",
		                     FixedPoint.underc,FixedPoint.signc,FixedPoint.signc_i,FixedPoint.epsilon);
		
		float f = 0.5f;
		uint i = FixedPoint.FromFloat(f);
		buf += string.Format("0.5f to fixed12:{0}\n", i);
		f = FixedPoint.ToFloat(i);
		buf += string.Format("fixed12 to float: {0}\n", f);
		buf += string.Format("{0}\n",  Mathf.Abs(0.5f-f) < float.Epsilon);
		
		f = 0.5f;
		FixedPoint x = new FixedPoint(f);
		buf += string.Format("x.data:{0}\n",x.data);
		buf += string.Format("bitmanip: {0}, {1}, {2}, {3}\n",
		                     x.data & 0xFF000000,
		                     x.data & 0xFF0000,
		                     x.data & 0xFF00,
		                     x.data & 0xFF);
		buf += string.Format("ToColor32:{0}\n",x.ToColor32());
		buf += string.Format("\n", x.ToColor32());
		
		buf += (UnitTest(0.5f));
		buf += (UnitTest(-0.5f));
		buf += (UnitTest(1.0f));
		buf += (UnitTest(-1.0f));
		buf += (UnitTest(0.1f));
		buf += (UnitTest(-0.1f));
		buf += (UnitTest(0.2f));
		buf += (UnitTest(-0.2f));
		buf += (UnitTest(FixedPoint.epsilon * 16));
		buf += (UnitTest(-FixedPoint.epsilon * 16));
		buf += (UnitTest(FixedPoint.epsilon *32));
		buf += (UnitTest(0.0002441409f));
		buf += (UnitTest(0.01f));
		buf += (UnitTest(-0.01f));
		buf += (UnitTest(0.001f));
		buf += (UnitTest(-0.001f));
		buf += (UnitTest(0.0001f));
		buf += (UnitTest(-0.0001f));
		buf+= (UnitTest(3.14159f));
		buf+= (UnitTest(-3.14159f));
		buf +=  UnitTest(262143f);
		buf +=  UnitTest(-262143f);
		buf +=  UnitTest(262144f);
		buf +=  UnitTest(-262144f);
		buf += UnitTest(0.0f);
		buf += (UnitTest(0.001f));
		buf += (UnitTest(0.002f));
		buf += (UnitTest(0.003f));
		buf += (UnitTest(0.004f));
		buf += (UnitTest(0.005f));
		buf += (UnitTest(0.01f));
		buf += (UnitTest(0.0f));
		buf += (UnitTest(0.01f));
		buf += (UnitTest(0.02f));
		buf += (UnitTest(0.03f));
		buf += (UnitTest(0.04f));
		buf += (UnitTest(0.05f));
		buf += (UnitTest(0.1f));
		buf += (UnitTest(0.2f));
		buf += (UnitTest(0.5f));
		buf += (UnitTest(0.6f));
		buf += (UnitTest(0.9f));
		buf += (UnitTest(-0.01f));
		buf += (UnitTest(-0.02f));
		// These raw values sit just below the offset, so they decode to small negative numbers.
		for(uint _i=signc - 81; _i < signc - 76; _i++){
			buf += (UnitTest(_i));
		}
		
		buf += UnitTest(1u);
		buf += UnitTest(2u);
		buf += UnitTest(2147483648u);
		buf += UnitTest(536870910u);
		buf += UnitTest(signc - 1);
		buf += UnitTest(signc);
		buf += UnitTest(signc + 1);
		
		
		
		Debug.Log(buf);
	}
	
	/// <summary>
	/// Accepts a uint as raw data or a float to encode, and reports whether the value comes back
	/// unchanged after the trip through Color32.
	/// </summary>
	static string UnitTest(object o){
		
		FixedPoint f = null;
		if(o is uint){
			f = new FixedPoint((uint)o);
		}
		if(o is float){
			f = new FixedPoint((float)o);
		}
		Color32 c = f.ToColor32();
		FixedPoint f2 = FixedPoint.FromColor32(c);
		float res = f2.ToFloat();
		
		return string.Format("{0,13} -> :{1,6} {2,6} {3} {4} {5} {6} \n",
		                     o, f.ToFloat()==res, f.data, f.ToFloat(),c,f2.data ,res);
	}
	
}
