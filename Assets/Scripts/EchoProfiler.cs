/*
 * Accumulates named timings. Each Obj times one Start/Stop interval with a stopwatch. On Stop it
 * adds the elapsed time and a count to a per-name Data record kept in a static dictionary, which
 * OutputResult logs with totals and averages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class EchoProfiler{
	
	public class Data{
		public TimeSpan total;
		public int count;
	}
	
	public class Obj{
		public string name;
		Stopwatch _stopwatch;
		Data _data;
		bool _running;
		public Obj(string name_){
			name = name_;
			_running = false;
			_stopwatch = new Stopwatch();
			// If the name already has stored data, this Obj keeps adding to that record.
			if(!_datalist.TryGetValue(name, out _data)){
				_data = new Data();
			}
		}
		public void Start(){
			if(!_stopwatch.IsRunning){
				_stopwatch.Reset();
				_stopwatch.Start();
				_running = true;
			}else{
				// Starting a timer that is already running first records the open interval, then
				// restarts.
				UnityEngine.Debug.LogWarning(string.Format("{1} Did not stop profile {0}", name, GetHashCode()));
				Stop();
				Start();
			}
		}
		public void Stop(){
			if(_stopwatch.IsRunning){
				_stopwatch.Stop();
				_running = false;
				_data.total += _stopwatch.Elapsed;
				_data.count += 1;
				_datalist[name] = _data;
			}
		}
		~Obj(){
			Stop();
		}
		
	}
	
	static Dictionary<string, Data> _datalist = new Dictionary<string, Data>();
	public static Obj Profile(string name){
		return new Obj(name);
	}
	
	public static void OutputResult(){
		string buf = "=========== Profiler report ============\n";
		buf +=  string.Format ("Total play time: {0}\n", Time.realtimeSinceStartup);
		foreach(var d in _datalist.Keys){
			var data = _datalist[d];
			// The average is total divided by count: 30 ms over 3 calls gives 10 ms.
			buf += string.Format("{0}: total:{1:#.##}ms count:{2:#.##} avg:{3:#.##}ms\n", d, data.total.TotalMilliseconds, data.count, data.total.TotalMilliseconds / data.count);
		}
		buf += "=========== End profiler report ============\n";
		
		UnityEngine.Debug.Log(buf);
	}
}
