using System;
using UnityEngine;

public class FirebasePerformanceMonitoring {

	public class Trace {

		string name;
		IntPtr ptr;

		float baseTime;

		public Trace(string name, IntPtr ptr) {
			this.name = name;
			this.ptr = ptr;
			baseTime = Time.realtimeSinceStartup;
		}

		public void IncrementMetric(string name, int by) {
			FirebasePerformanceTraceIncrementMetric(ptr, name, by);
		}


		public void Stop() {
			float traceTime = Time.realtimeSinceStartup - baseTime;
			FirebasePerformanceTraceStop(ptr);
		}
	}

	public static Trace Start(string name) {
		if (!GameServices.firebaseReady) {
			return null;
		}

		return new Trace(name, FirebasePerformanceTraceStart(name));
	}


#if !UNITY_EDITOR && UNITY_ANDROID
	static IntPtr FirebasePerformanceTraceStart(string name) {
		AndroidJavaClass performanceClass = new AndroidJavaClass("com.google.firebase.perf.FirebasePerformance");
		AndroidJavaObject firebasePerformance = performanceClass.CallStatic<AndroidJavaObject>("getInstance");
		AndroidJavaObject trace = firebasePerformance.Call<AndroidJavaObject>("newTrace", name);

        return AndroidJNI.NewGlobalRef(trace.GetRawObject());
	}

	static void FirebasePerformanceTraceIncrementMetric(IntPtr trace, string name, int by) {
		IntPtr classRef = AndroidJNI.GetObjectClass(trace);
        IntPtr methodId = AndroidJNI.GetMethodID(classRef, "incrementCounter", "(Ljava/lang/String;J)V");
        
        jvalue nameP = new jvalue();

	    nameP.l = AndroidJNI.NewStringUTF(name);

	    jvalue byP = new jvalue();

	    byP.j = by;

        AndroidJNI.CallVoidMethod(trace, methodId, new jvalue[] { nameP, byP });
	}

	static void FirebasePerformanceTraceStop(IntPtr trace) {
		IntPtr classRef = AndroidJNI.GetObjectClass(trace);
        IntPtr methodId = AndroidJNI.GetMethodID(classRef, "stop", "()V");
        
        AndroidJNI.CallVoidMethod(trace, methodId, new jvalue[] {});

        AndroidJNI.DeleteGlobalRef(trace);
	}

#else 
	static IntPtr FirebasePerformanceTraceStart(string name) {
		return new IntPtr(0);
	}

	static void FirebasePerformanceTraceIncrementMetric(IntPtr trace, string name, int by) {
		Debug.LogError(name + " = " + by);
	}

	static void FirebasePerformanceTraceStop(IntPtr trace) {

	}
#endif
}
