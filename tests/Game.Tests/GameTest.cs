using System;
using System.IO;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.Example;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Branovia.BitcoinDealer.Tests
{
    /// <summary>
    /// Each test plays on a fresh save folder with a fresh engine; price requests go to a local port
    /// where nothing listens unless the test starts the price stand-in there.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "bd-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", "http://127.0.0.1:9");
            EngineHost.Reset();
            GameScenes.Register();
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// Starts the game: the first scene with the container object, then one frame.
        /// </summary>
        protected void Launch(string scene = null)
        {
            EngineHost.LoadScene(GameScenes.Start);
            EngineHost.RunFrame();
            if (scene != null)
            {
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Quits the running game and starts it again on the same saved data.
        /// </summary>
        protected void Relaunch(string scene = null)
        {
            EngineHost.Quit();
            EngineHost.Reset();
            GameScenes.Register();
            RegisterScenes();
            Launch(scene);
        }

        /// <summary>
        /// Registers the test's own scenes again after a relaunch.
        /// </summary>
        protected virtual void RegisterScenes()
        {
        }

        protected static void LoadScene(string scene)
        {
            EngineHost.LoadScene(scene);
            EngineHost.RunFrame();
        }

        protected static BitcoinDialogContainer Dialogs => UnityEngine.Object.FindObjectOfType<BitcoinDialogContainer>();

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>
        /// Clicks the button and runs a frame, as a tap does.
        /// </summary>
        protected static void Click(Button button)
        {
            EngineHost.Click(button);
            EngineHost.RunFrame();
        }

        protected static Button ButtonOf(Component owner, string field) => (Button) Field(owner, field);

        /// <summary>
        /// A serialized field's value, as the scene or prefab set it.
        /// </summary>
        protected static object Field(object owner, string field)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (info != null)
                {
                    return info.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        /// <summary>
        /// The text a Text (or LocalizedText) field shows.
        /// </summary>
        protected static string TextOf(Component owner, string field) => ((Component) Field(owner, field)).GetComponent<Text>().text;

        /// <summary>
        /// The texts of the toasts on screen.
        /// </summary>
        protected static string[] Toasts() => Dialogs.GetComponentsInChildren<Branovia.BitcoinDealer.Library.View.LocalizedText>()
            .Where(text => text.transform.parent == Dialogs.transform && text.GetComponent<Dialog>() == null)
            .Select(text => text.GetComponent<Text>().text).ToArray();
    }
}
