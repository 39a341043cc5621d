/*
 * Runs before the first scene loads and adds the shared dependency scenes on top of whichever
 * scene the app starts in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MidaVel.GameTemplate.Logic
{
    public static class Bootstrap
    {

        /// <summary>
        /// Scenes are loaded additively in list order.
        /// </summary>
        private static readonly List<string> sceneDependenciesLoadOrder = new List<string>
        {
            "Dependencies"
        };
        static List<object> systems = new List<object>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Boot()
        {
            InitializeSystems();
            LoadApplicationDependencies();
        }

        public static void InitializeSystems()
        {
            systems.Add(null);
        }

        public static void LoadApplicationDependencies()
        {
            string scene = SceneManager.GetActiveScene().name;
            // Drops the starting scene so it is not loaded a second time. Started from
            // Dependencies, the list becomes empty and nothing is added. The removal changes the
            // static list for the rest of the session.
            sceneDependenciesLoadOrder.Remove(scene);

            foreach (string dependency in sceneDependenciesLoadOrder)
            {
                SceneManager.LoadScene(dependency, LoadSceneMode.Additive);
            }
        }
    }
}
