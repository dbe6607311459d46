using System.Linq;
using DefaultNamespace.Survival.Ai.Enemy;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Zenject;

namespace Survival.Tests
{
    public class EnemyProbe
    {
        private readonly ITestOutputHelper _out;
        public EnemyProbe(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Probe()
        {
            Engine.Fresh();
            var log = new System.Collections.Generic.List<string>();
            Debug.Sink = (t, m) => log.Add($"{Time.time:F1} {t} " + (t == LogType.Exception ? m : m.Split((char)10)[0]));
            Scenes.Register();
            SceneManager.LoadScene("Game");
            EngineLoop.Step(2);
            var c = Object.FindObjectOfType<SceneContext>().Container;
            var fabric = c.Resolve<EnemyFabric>();
            var blocks = Object.FindObjectsOfType<Construct.Model.ConstructionInstance>();
            _out.WriteLine("blocks " + blocks.Length + " " + string.Join(",", blocks.Select(b => b.transform.position + "/" + b.gameObject.layer + "/" + (b.GetComponent<Collider>() != null))));
            var spawn = c.Resolve<Survival.Ai.EnemySpawingManager>();
            var status = c.Resolve<Survival.Models.PlayerStatus>();
            typeof(Survival.Ai.EnemySpawingManager).GetMethod("CreateAttackForAmountEnemies", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(spawn, new object[] { 3 });
            var veh = c.Resolve<Survival.Ai.Vehicles.VehiclesSpawingManager>();
            for (int i = 0; i < 20; i++)
            {
                EngineLoop.Step(120);
                status.Hunger.Apply(100); status.Thirst.Apply(100);
                var raft = GameObject.Find("Vehicles")?.transform.childCount > 0 ? GameObject.Find("Vehicles").transform.GetChild(0).position.ToString() : "-";
                _out.WriteLine($"t={Time.time:F0} blocks {Object.FindObjectsOfType<Construct.Model.ConstructionInstance>().Length} hp {status.Health.Value} raft {raft} " + string.Join(" ", fabric.GetManagers().Values.Select(m => m.GetTruncateUid + m.GetObject.transform.position)));
            }
            foreach (var l in log.Where(l => !l.Contains("Dublicate")).Take(80)) _out.WriteLine(l);
        }
    }
}
