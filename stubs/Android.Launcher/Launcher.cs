// Stand-in for the Android host: it points the app's settings at a results server, creates the
// activity that the app marks as its main launcher, runs its OnCreate on the main thread as Android
// would, and keeps the main thread running until it is stopped.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using My4DApp.Helper;

Settings.Current.ServerURL = args[0];
var launcher = Assembly.Load("My4DApp.Droid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
new Handler(Looper.MainLooper).Post(() => ((Activity)Activator.CreateInstance(launcher)).PerformCreate(null));
Looper.Loop();
