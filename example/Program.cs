// Android's part: the launcher starts the activity that the app marks MainLauncher = true.
Android.Phone.Launch(typeof(com.zenrerio.app.App).Assembly);
