/*
 * Exercises world behaviours in the engine host. Cameras turn, follow, clamp and keep fog to one
 * camera's render, and the third person camera orbits. Arrows hit targets, go back to the pool and
 * time out. An AI walker has a follower, and water tiles snap to a grid around a followed
 * transform. Editor tools cover LODs, screenshots, animator speed and attack animator events. Rigs
 * and prefabs come from Jobs helpers.
 */
using System.IO;
using System.Linq;
using GALMEZA.Game.Environment;
using GALMEZA.Game.Person.AnimatorEvents;
using GALMEZA.Portable.Pool;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        [Fact]
        public void CamerasTurnFollowClampAndFogOnlyTheirRender()
        {
            var rig = Jobs.BuildCameras();
            Input.SetAxis("Horizontal", 1);
            Input.SetAxis("Vertical", 0.5f);
            RenderSettings.fog = false;
            rig.Target.position = new Vector3(5000, 0, 50);

            Jobs.StepCameras(rig, 0.1f);

            // Euler angles wrap into 0 to 360, so 359.85 is a pitch of -0.15 degrees after one 0.1
            // second step with vertical input 0.5. Likewise 358.5 below is -1.5.
            Assert.Equal(0.3f, rig.Look.transform.eulerAngles.y, 3);
            Assert.Equal(359.85f, rig.Look.transform.eulerAngles.x, 3);
            var expected = new Vector3(2900, 10, 100) - rig.TargetCamera.transform.forward;
            Assert.True(Vector3.Distance(expected, rig.TargetCamera.transform.position) < 1e-3f);
            Assert.True(Vector3.Distance(new Vector3(0, 1.8f, 0.2f), rig.FirstPerson.Camera.transform.position) < 1e-3f);
            Assert.True(Vector3.Angle(new Vector3(0, -0.6f, 9.8f), rig.FirstPerson.GetRay().direction) < 0.1f);
            Assert.Equal(358.5f, rig.ThirdCam.eulerAngles.x, 2);
            // Fog is on only while that camera renders, and the global setting stays off
            // afterwards.
            Assert.True(rig.Fog.FogDuringRender);
            Assert.False(RenderSettings.fog);
        }

        [Fact]
        public void ThirdPersonOrbitsItsTargetWithThePitchStoppedAtItsLimits()
        {
            var rig = Jobs.BuildCameras();
            for (int f = 0; f < 8; f++)
                rig.ThirdPerson.RotateCamera(0.5f, 1, 0.1f);
            Assert.Equal(350, rig.ThirdCam.eulerAngles.x, 2);
            Assert.Equal(24, rig.ThirdCam.eulerAngles.y, 2);
            // The camera sits at the target plus the orbit offset (0, 1, -4), rotated by pitch -10
            // and yaw 24.
            var orbit = rig.Target.position + Quaternion.Euler(-10, 24, 0) * new Vector3(0, 1, -4);
            Assert.True(Vector3.Distance(orbit, rig.ThirdCam.position) < 1e-3f);
            // A large pitch input over one second stops at the 80 degree limit.
            rig.ThirdPerson.RotateCamera(-100, 0, 1);
            Assert.Equal(80, rig.ThirdCam.eulerAngles.x, 2);
        }

        [Fact]
        public void ArrowSticksToItsTargetThenGoesBackToThePoolAndAThrowHitsTheWall()
        {
            var prefab = Jobs.ArrowPrefab();
            GameObject tree = null;
            EngineHost.Build(() =>
            {
                tree = Jobs.Box("Tree", new Vector3(0, 0, 20), Vector3.one);
                tree.AddComponent<EnvironmentObject>();
                Jobs.Box("Wall", new Vector3(10, 1, 0), new Vector3(1, 4, 4));
            });
            var arrow = SmartPool.Instance.Spawn(prefab, new Vector3(0, 1, 0), Quaternion.identity).GetComponent<ArrowScript>();
            Transform hit = null;
            arrow.LaunchTo(tree.GetComponent<EnvironmentObject>(), Vector3.up, t => hit = t);

            Assert.True(EngineHost.RunUntil(() => hit, 100, 0.1f));
            Assert.Equal(tree.transform, hit);
            Assert.Equal(tree.transform, arrow.transform.parent);
            // The arrow is still spawned 2.9 seconds after the hit and back in the pool by 3.2
            // seconds.
            EngineHost.Run(2.9f, 0.1f);
            Assert.True(SmartPool.Instance.IsSpawned(arrow.gameObject));
            EngineHost.Run(0.3f, 0.1f);
            Assert.False(SmartPool.Instance.IsSpawned(arrow.gameObject));

            arrow = SmartPool.Instance.Spawn(prefab, new Vector3(0, 1, 0), Quaternion.identity).GetComponent<ArrowScript>();
            hit = null;
            // Thrown along +x from (0, 1, 0), the arrow meets first the wall centred at x 10.
            arrow.StartThrow(Vector3.right, Physics.DefaultRaycastLayers, t => hit = t);
            Assert.True(EngineHost.RunUntil(() => hit, 20, 0.1f));
            Assert.Equal("Wall", hit.name);
        }

        [Fact]
        public void AThrowThatMeetsNothingCallsBackNullAfterItsTimeOut()
        {
            var arrow = SmartPool.Instance.Spawn(Jobs.ArrowPrefab(), new Vector3(0, 1, 0), Quaternion.identity).GetComponent<ArrowScript>();
            bool called = false;
            // hit starts as the arrow's own transform, so the null check proves the callback wrote
            // null.
            Transform hit = arrow.transform;
            float start = Time.time;
            arrow.StartThrow(Vector3.up, Physics.DefaultRaycastLayers, t => { called = true; hit = t; });

            Assert.True(EngineHost.RunUntil(() => called, 100, 0.1f));
            Assert.Null(hit);
            // The callback comes between 5 and 5.2 seconds after the throw, and the upper bound
            // allows for the 0.1 second steps.
            Assert.InRange(Time.time - start, 5, 5.2f);
        }

        [Fact]
        public void AIPersonWalksToItsTargetAndTheFollowerKeepsAfterIt()
        {
            var waypoint = new Vector3(10, 0, 5);
            var (person, follower) = Jobs.BuildWalkers(waypoint);
            person.UpdateDestination();
            var animator = person._PersonController._animator;

            EngineHost.Run(2, 0.1f);
            // After two seconds the walker moves at full forward input and faces along (10, 0, 5),
            // and the follower aims at the walker's current position.
            Assert.Equal(1, animator.GetFloat("Vertical"), 3);
            Assert.Equal(Quaternion.LookRotation(waypoint).eulerAngles.y, person.transform.eulerAngles.y, 2);
            Assert.Equal(person.transform.position, follower.destination);

            EngineHost.Run(5, 0.1f);
            // Five seconds later the walker has stopped 0.8 to 1 unit short of the waypoint, with
            // Vertical back at 0.
            Assert.InRange(Vector3.Distance(waypoint, person.transform.position), 0.8f, 1f);
            Assert.Equal(0, animator.GetFloat("Vertical"));
        }

        /// <summary>
        /// Flattens the rows of positionToSpawn in order, so comparisons depend on row and column
        /// order.
        /// </summary>
        static Vector3[] Tiles(WaterManager water) => water.positionToSpawn.SelectMany(r => r).Select(c => c.go.transform.position).ToArray();

        [Fact]
        public void WaterTilesLieOnTheGridAroundTheFollow()
        {
            var water = Jobs.BuildWater();
            water.FollowTransform.position = new Vector3(1234, 0, 567);
            EngineHost.Step();

            // With the follow at (1234, 0, 567), the tiles form a 3 by 3 grid 100 apart with the
            // middle tile at (1150, 0, 550). Each row holds one x value.
            var expected = from x in new[] { 1050, 1150, 1250 } from z in new[] { 450, 550, 650 } select new Vector3(x, 0, z);
            Assert.Equal(expected, Tiles(water));
            // Each ground piece sits 10 units below its cell's vector.
            Assert.All(water.positionToSpawn.SelectMany(r => r), c => Assert.Equal(c.vector + Vector3.down * 10, c.ground.transform.position));
        }

        [Fact]
        public void ATileStaysPutWhileTheFollowStaysInItsCell()
        {
            var water = Jobs.BuildWater();
            water.FollowTransform.position = new Vector3(1234, 0, 567);
            EngineHost.Step();
            var before = Tiles(water);
            var tile = water.positionToSpawn[0][0].go;
            // The tile is nudged up by hand, to see whether the manager moves it again.
            tile.transform.position += Vector3.up;

            // (1245, 590) stays in the same cell, so the tile keeps the manual offset.
            water.FollowTransform.position = new Vector3(1245, 0, 590);
            EngineHost.Run(0.5f);
            Assert.Equal(before[0] + Vector3.up, tile.transform.position);

            // Moving x to 1480 changes the cell. The first column, at x 1050, moves 300, three
            // tiles of 100, to 1350, and loses the manual offset.
            water.FollowTransform.position = new Vector3(1480, 0, 567);
            EngineHost.Run(0.5f);
            Assert.Equal(before[0] + new Vector3(300, 0, 0), tile.transform.position);
        }

        [Fact]
        public void SceneToolsSetLodsWriteScreensSetSpeedAndRaiseEventsOnlyWithFireEvents()
        {
            var lod = new GameObject("Rock").AddComponent<LODSetup>();
            EngineHost.SetField(lod, "_lodGroup", lod.gameObject.AddComponent<LODGroup>());
            for (int i = 0; i < 4; i++) new GameObject("LOD" + i).AddComponent<MeshRenderer>().transform.SetParent(lod.transform);
            // SetUp assigns one child renderer to each LOD, in child order.
            Jobs.RunContextMenu(lod, "SetUp");
            var lods = lod.GetComponent<LODGroup>().GetLODs();
            Assert.Equal(new[] { "LOD0", "LOD1", "LOD2", "LOD3" }, lods.Select(l => l.renderers.Single().name));
            // The transition heights fall by 0.0125 at each level, from 0.05 down to 0.0125.
            Assert.Equal(new[] { 0.05f, 0.0375f, 0.025f, 0.0125f }, lods.Select(l => l.screenRelativeTransitionHeight));

            var shoter = new GameObject("Shoter").AddComponent<ScreenShoter>();
            GameObject house = null;
            EngineHost.RegisterScene("Village", () => house = new GameObject("House"));
            UnityEngine.SceneManagement.SceneManager.LoadScene("Village", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            EngineHost.Step();
            shoter.ObjectsToCapture = new[] { null, house };
            Jobs.RunContextMenu(shoter, "Take Screen");
            Jobs.RunContextMenu(shoter, "Start Capture");
            EngineHost.Run(0.5f, 0.1f);
            Jobs.RunContextMenu(shoter, "Take CubeMap");
            // Six cubemap files are expected, one for each face, within 6.5 seconds.
            EngineHost.Run(6.5f, 0.1f);
            var files = Directory.GetFiles(DataPath, "*.PNG").Select(Path.GetFileName).ToArray();
            Assert.Contains("Screen0.PNG", files);
            Assert.Contains("House.PNG", files);
            Assert.Equal(6, files.Count(f => f.Contains("Cubemap")));

            var speed = new GameObject("Bird").AddComponent<AnimatorSpeed>();
            EngineHost.SetField(speed, "speed", 2.5f);
            speed.gameObject.AddComponent<Animator>();
            // The Animator is added after AnimatorSpeed, and one step applies the speed of 2.5.
            // OnValidate then pushes a changed value at once.
            EngineHost.Step();
            Assert.Equal(2.5f, speed.GetComponent<Animator>().speed);
            EngineHost.SetField(speed, "speed", 3f);
            speed.OnValidate();
            Assert.Equal(3f, speed.GetComponent<Animator>().speed);

            int raised = 0;
            System.Action count = () => raised++;
            AttackAnimatorEvents.OnDefaultStateEnter += count;
            var events = ScriptableObject.CreateInstance<AttackAnimatorEvents>();
            var ai = new GameObject().AddComponent<Animator>();
            // Only the animator with fireEvents left on raises OnDefaultStateEnter, so the count
            // is 1.
            ai.fireEvents = false;
            events.OnStateEnter(new GameObject().AddComponent<Animator>(), default, 0);
            events.OnStateEnter(ai, default, 0);
            // The handler is removed before the assert because the event is static.
            AttackAnimatorEvents.OnDefaultStateEnter -= count;
            Assert.Equal(1, raised);
        }
    }
}
