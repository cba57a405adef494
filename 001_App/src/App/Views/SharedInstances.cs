/*
 * Hands out one shared instance per service type for the views, creating each object on its first
 * request and returning that same object on every later request. Every accessor follows one
 * pattern: a private static field starts out null, and the getter builds the object when it finds
 * null, stores it in the field, and returns the field. Nothing in this class resets or replaces a
 * field, so once an instance is created it stays for the life of the type.
 */
#pragma warning disable 1584,1711,1572,1581,1580

namespace App.Views
{
   internal static class SharedInstances
   {
      /// <summary>
      /// Each field below stays null until its matching accessor first runs, and only that accessor
      /// assigns it.
      /// </summary>
      private static Navigator navigator;
      private static Theme theme;
      private static Culture culture;
      private static Logger logger;
      private static Messenger messenger;
      private static Clock clock;
      private static FileSystem fileSystem;
      private static Clipboard clipboard;
      private static Timer timer;
      private static KeyMap keyMap;
      /// <summary>
      /// The static constructor has an empty body, so each field starts at its default null value.
      /// </summary>
      static SharedInstances ()
      {
      }

      /// <summary>
      /// Navigator is reached through a method rather than a property, but it follows the same
      /// create-once rule as the properties.
      /// </summary>
      public static Navigator GetNavigator()
      {
         if (navigator == null)
         {
            navigator = new Navigator();
         }
         return navigator;
      }

      public static Theme Theme
      {
         get
         {
            if (theme == null)
            {
               theme = new Theme();
            }
            return theme;
         }
      }

      public static Culture Culture
      {
         get
         {
            if (culture == null)
            {
               culture = new Culture();
            }
            return culture;
         }
      }

      public static Logger Logger
      {
         get
         {
            if (logger == null)
            {
               logger = new Logger();
            }
            return logger;
         }
      }

      public static Messenger Messenger
      {
         get
         {
            if (messenger == null)
            {
               messenger = new Messenger();
            }
            return messenger;
         }
      }

      public static Clock Clock
      {
         get
         {
            if (clock == null)
            {
               clock = new Clock();
            }
            return clock;
         }
      }

      public static FileSystem FileSystem
      {
         get
         {
            if (fileSystem == null)
            {
               fileSystem = new FileSystem();
            }
            return fileSystem;
         }
      }

      public static Clipboard Clipboard
      {
         get
         {
            if (clipboard == null)
            {
               clipboard = new Clipboard();
            }
            return clipboard;
         }
      }

      public static Timer Timer
      {
         get
         {
            if (timer == null)
            {
               timer = new Timer();
            }
            return timer;
         }
      }

      public static KeyMap KeyMap
      {
         get
         {
            if (keyMap == null)
            {
               keyMap = new KeyMap();
            }
            return keyMap;
         }
      }
   }
}
