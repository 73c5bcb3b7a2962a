/*
 * Jobs that each build a small scene through EngineHost, step it and print what its components do.
 * They cover cameras following and orbiting a target, a pooled arrow launched and thrown, a
 * navmesh walker with a follower, water tiles tracking a moving point, and editor menu items. Each
 * job pairs with a builder that creates the objects and sets their serialized fields before the
 * first step. The helpers V, Frames, Box and RunContextMenu are shared across them. The plain
 * camera parts created with new are not stepped by the engine, so StepCameras updates them by hand
 * after each step.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GALMEZA.Game.AI.Person;
using GALMEZA.Game.Environment;
using GALMEZA.Game.Person;
using GALMEZA.Game.Person.AnimatorEvents;
using GALMEZA.Portable.Pool;
using UnityEngine;
using UnityEngine.AI;

public static partial class Jobs
{
    /// <summary>
    /// Formats a vector with two decimals per axis for the printed lines.
    /// </summary>
    static string V(Vector3 v) => $"({v.x:F2}, {v.y:F2}, {v.z:F2})";
    /// <summary>
    /// Reads the first argument as a count, parsed with the invariant culture; returns byDefault
    /// when no argument is given.
    /// </summary>
    static int Frames(string[] args, int byDefault) => args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : byDefault;

    /// <summary>Runs a component's [ContextMenu] item, as the editor's menu does.</summary>
    public static void RunContextMenu(object target, string item) => target.GetType()
        .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .First(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item).Invoke(target, null);

    /// <summary>Records the fog that a camera's render sees.</summary>
    public class FogProbe : MonoBehaviour
    {
        /// <summary>
        /// Set from RenderSettings.fog in OnPreRender, which Unity calls just before this object's
        /// camera renders, so it holds the fog state inside the render rather than after it.
        /// </summary>
        public bool FogDuringRender;
        void OnPreRender() => FogDuringRender = RenderSettings.fog;
    }

    /// <summary>cameras [frames]: the joystick turns CameraLook, CameraTarget follows a walking target inside
    /// its clamp box, FirstPersonCamera follows a head and looks at a point, ThirdPersonCamera orbits, and
    /// CameraFogLayer's camera renders with fog; each frame's positions and rotations are printed.</summary>
    public static void Cameras(string[] args)
    {
        // Five frames unless an argument gives another count.
        int frames = Frames(args, 5);
        var rig = BuildCameras();
        // Fixed axis values; StepCameras passes them to ThirdPersonCamera.RotateCamera every
        // frame.
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", 0.5f);
        // Fog starts off so the probe shows whether the fog camera's render turns it on, compared
        // with the value read after rendering.
        RenderSettings.fog = false;
        Console.WriteLine($"CameraSetup: TP={CameraSetup.Instance.TPCamera.name} FP={CameraSetup.Instance.FPCamera.name} NP={CameraSetup.Instance.NPCamera.name}");
        for (int f = 1; f <= frames; f++)
        {
            // The player moves 50 units along x per frame, from x=2850 to 3100 after five frames,
            // so any clamping of the map camera shows in its position.
            rig.Target.position += new Vector3(50, 0, 0);
            // The head yaws 10 degrees per frame, swinging its Aim child and with it the
            // first-person camera's look direction and ray.
            rig.Head.Rotate(0, 10, 0);
            StepCameras(rig, 0.1f);
            Console.WriteLine($"frame {f}: look {V(rig.Look.transform.eulerAngles)} | target cam {V(rig.TargetCamera.transform.position)} (target {V(rig.Target.position)})");
            Console.WriteLine($"  first person {V(rig.FirstPerson.Camera.transform.position)} {V(rig.FirstPerson.Camera.transform.eulerAngles)} ray {V(rig.FirstPerson.GetRay().direction)}");
            Console.WriteLine($"  third person {V(rig.ThirdCam.position)} {V(rig.ThirdCam.eulerAngles)}");
            Console.WriteLine($"  fog during render {rig.Fog.FogDuringRender}, after {RenderSettings.fog}");
        }
    }

    /// <summary>
    /// Holds the references BuildCameras creates, so StepCameras and Cameras can reach the parts
    /// and their transforms.
    /// </summary>
    public class CameraRig
    {
        public CameraLook Look; public CameraTarget TargetCamera; public Transform Target, Head, ThirdCam;
        public FirstPersonCamera FirstPerson; public ThirdPersonCamera ThirdPerson; public Camera FogCamera; public FogProbe Fog;
    }

    /// <summary>The cameras' scene; the player's controller steps the two plain camera parts (StepCameras).</summary>
    public static CameraRig BuildCameras()
    {
        // Created outside the builder lambda, which fills its fields while it runs.
        var rig = new CameraRig();
        EngineHost.Build(() =>
        {
            var setup = new GameObject("Cameras").AddComponent<CameraSetup>();
            // These are the three cameras CameraSetup exposes; Cameras prints their names through
            // CameraSetup.Instance.
            setup.TPCamera = new GameObject("TPCamera").AddComponent<Camera>();
            setup.FPCamera = new GameObject("FPCamera").AddComponent<Camera>();
            setup.NPCamera = new GameObject("NPCamera").AddComponent<Camera>();

            rig.Look = setup.NPCamera.gameObject.AddComponent<CameraLook>();
            rig.Target = new GameObject("Player").transform;
            rig.Target.position = new Vector3(2850, 0, 900);
            rig.TargetCamera = new GameObject("MapCamera").AddComponent<CameraTarget>();
            // The map camera is pitched 60 degrees down, and Offset keeps it 10 units above its
            // target.
            rig.TargetCamera.transform.rotation = Quaternion.Euler(60, 0, 0);
            EngineHost.SetField(rig.TargetCamera, "_target", rig.Target);
            rig.TargetCamera.Clamp = true;
            rig.TargetCamera.Offset = new Vector3(0, 10, 0);

            rig.Head = new GameObject("Head").transform;
            rig.Head.position = new Vector3(0, 1.7f, 0);
            // Aim is a child of the head, 10 ahead and 0.5 below in the head's local space, so it
            // turns with the head.
            var aim = new GameObject("Aim").transform;
            aim.SetParent(rig.Head);
            aim.localPosition = new Vector3(0, -0.5f, 10);
            rig.FirstPerson = new FirstPersonCamera();
            EngineHost.SetField(rig.FirstPerson, "_camera", setup.FPCamera);
            // The FP camera follows the head with a small offset up and forward, while a separate
            // RayOrigin object follows the head with no offset; GetRay's direction is printed each
            // frame.
            rig.FirstPerson._follow = new FollowTarget { Follower = setup.FPCamera.transform, Target = rig.Head, Offset = new Vector3(0, 0.1f, 0.2f) };
            EngineHost.SetField(rig.FirstPerson, "_originFollow", new FollowTarget { Follower = new GameObject("RayOrigin").transform, Target = rig.Head });
            rig.FirstPerson._look = new LookAt { Looker = setup.FPCamera.transform, Target = aim };

            // The third-person part is a plain object created with new, so the engine does not
            // update it; StepCameras calls RotateCamera.
            rig.ThirdCam = setup.TPCamera.transform;
            rig.ThirdPerson = new ThirdPersonCamera();
            EngineHost.SetField(rig.ThirdPerson, "_camTrans", rig.ThirdCam);
            EngineHost.SetField(rig.ThirdPerson, "_targetTrans", rig.Target);

            // The fog camera is the TP camera; the fog layer and the probe share its object, so
            // the probe's OnPreRender sees the fog during that camera's render.
            rig.FogCamera = setup.TPCamera;
            rig.FogCamera.gameObject.AddComponent<CameraFogLayer>();
            rig.Fog = rig.FogCamera.gameObject.AddComponent<FogProbe>();
        });
        return rig;
    }

    /// <summary>
    /// The engine step runs first and moves the components, then the plain first- and third-person
    /// parts catch up to the new positions. Render comes last so FogProbe records this frame's fog.
    /// RotateCamera takes Vertical before Horizontal.
    /// </summary>
    public static void StepCameras(CameraRig rig, float deltaTime)
    {
        EngineHost.Step(deltaTime);
        rig.FirstPerson.UpdateCamera();
        rig.ThirdPerson.RotateCamera(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), deltaTime);
        rig.FogCamera.Render();
    }

    /// <summary>arrow: one arrow from the pool flies an arc to a tree and sticks, goes back to the pool
    /// 3 s later; thrown again it hits a wall; thrown at the sky it times out; then the aim line.</summary>
    public static void Arrow(string[] args)
    {
        // The prefab is built as an asset, so the pool spawns copies of it.
        var prefab = ArrowPrefab();
        GameObject tree = null, wall = null;
        EngineHost.Build(() =>
        {
            // The tree stands 19 units ahead of the spawn point (0,1,0) along z, and
            // EnvironmentObject makes it a LaunchTo target; the wall is 10 units to the right, in
            // line with the first throw.
            tree = Box("Tree", new Vector3(0, 0, 20), new Vector3(1, 4, 1));
            tree.AddComponent<EnvironmentObject>();
            wall = Box("Wall", new Vector3(10, 1, 0), new Vector3(1, 4, 4));
        });
        var pool = SmartPool.Instance;
        var arrow = pool.Spawn(prefab, new Vector3(0, 1, 0), Quaternion.identity).GetComponent<ArrowScript>();
        bool done = false;
        arrow.LaunchTo(tree.GetComponent<EnvironmentObject>(), new Vector3(0, 1, 0), t => { done = true; Console.WriteLine($"LaunchTo callback: {t.name}"); });
        // Steps until LaunchTo's callback fires, printing on every fifth 0.1 s step, that is every
        // half second.
        for (int f = 0; !done; f++)
        {
            EngineHost.Step(0.1f);
            if (f % 5 == 0) Console.WriteLine($"  t={Time.time:F1}s arrow {V(arrow.transform.position)}");
        }
        // The parent name is read before RunUntil in the interpolated string, while the arrow is
        // still stuck to the tree; RunUntil's result then tells whether the pool took the arrow
        // back within 40 steps of 0.1 s.
        Console.WriteLine($"stuck to {arrow.transform.parent.name}, in pool after 3 s: {EngineHost.RunUntil(() => !pool.IsSpawned(arrow.gameObject), 40, 0.1f)}");

        // Vector3.right heads for the wall; the sky direction, up and backwards, points away from
        // both the tree and the wall.
        foreach (var (name, direction) in new[] { ("wall", Vector3.right), ("sky", new Vector3(0, 1, -1).normalized) })
        {
            // Each throw spawns from the pool again, which may hand back the arrow that was
            // returned earlier.
            arrow = pool.Spawn(prefab, new Vector3(0, 1, 0), Quaternion.identity).GetComponent<ArrowScript>();
            bool called = false;
            float start = Time.time;
            arrow.StartThrow(direction, Physics.DefaultRaycastLayers, t =>
            {
                called = true;
                // For a null target, Unity's bool conversion on Object selects the "null" text.
                Console.WriteLine($"throw at the {name}: callback {(t ? t.name : "null")} after {Time.time - start:F1}s at {V(arrow.transform.position)}");
            });
            // Waits up to 100 steps of 0.1 s for the callback.
            EngineHost.RunUntil(() => called, 100, 0.1f);
        }
        // Shows the aim line through three points; the call with no arguments then hides it.
        arrow.LineSetActive(Vector3.zero, new Vector3(0, 1, 5), new Vector3(0, 0, 10));
        // The LineRenderer lives on the prefab's Trail child, so it is found among the children.
        var line = arrow.GetComponentInChildren<LineRenderer>();
        Console.WriteLine($"aim line shown: {line.enabled} with {line.positionCount} points");
        arrow.LineSetActive();
        Console.WriteLine($"aim line shown: {line.enabled}");
    }

    public static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // The box has only a collider, sized by size, so raycasts and physics contacts can hit it.
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    public static GameObject ArrowPrefab() => EngineHost.BuildAsset(() =>
    {
        var go = new GameObject("Arrow");
        var trail = new GameObject("Trail");
        // The Trail child carries both the trail and the line renderer the Arrow job looks up
        // later.
        trail.transform.SetParent(go.transform);
        trail.AddComponent<TrailRenderer>();
        trail.AddComponent<LineRenderer>();
        var arrow = go.AddComponent<ArrowScript>();
        arrow.UpwardAxis = Vector3.back;
        // Runs the component's Init menu item after UpwardAxis is set, so Init sees that value.
        RunContextMenu(arrow, "Init");
        return go;
    });

    /// <summary>walk [x z]: an AI character walks to a waypoint (default 10 5) and a follower's
    /// SimpleNavMeshController keeps it walking after the character.</summary>
    public static void Walk(string[] args)
    {
        // Both x and z are needed; with fewer than two arguments the waypoint is (10, 0, 5).
        var to = args.Length > 1 ? new Vector3(float.Parse(args[0], CultureInfo.InvariantCulture), 0, float.Parse(args[1], CultureInfo.InvariantCulture)) : new Vector3(10, 0, 5);
        AIPersonInput person = null;
        NavMeshAgent follower = null;
        // The builder returns both parts as a tuple, which is deconstructed into the locals the
        // loop reads.
        EngineHost.Build(() => (person, follower) = BuildWalkers(to));
        // Called once after building so the person starts toward the waypoint.
        person.UpdateDestination();
        var animator = person._PersonController._animator;
        // 60 steps of 0.1 s, six simulated seconds, printed on every fifth step.
        for (int f = 0; f < 60; f++)
        {
            EngineHost.Step(0.1f);
            if (f % 5 == 0)
                Console.WriteLine($"t={Time.time:F1}s person {V(person.transform.position)} yaw {person.transform.eulerAngles.y:F0} " +
                                  $"anim ({animator.GetFloat("Horizontal"):F2}, {animator.GetFloat("Vertical"):F2}) left {person.remainingDistance:F2} | follower {V(follower.transform.position)}");
        }
    }

    public static (AIPersonInput, NavMeshAgent) BuildWalkers(Vector3 waypoint)
    {
        var body = new GameObject("Person");
        var agent = body.AddComponent<NavMeshAgent>();
        // With speed 2 and stopping distance 1, the default waypoint about 11.2 units away takes
        // roughly five seconds to reach.
        agent.speed = 2;
        agent.stoppingDistance = 1;
        var person = body.AddComponent<AIPersonInput>();
        // Relies on a PersonController already being on the body once AIPersonInput is added; its
        // animator is set before Init runs.
        person.GetComponent<PersonController>()._animator = body.AddComponent<Animator>();
        RunContextMenu(person, "Init");
        var target = new GameObject("Waypoint").transform;
        target.position = waypoint;
        person.SetTarget(target);

        // The follower starts 5 units to the left and stops 2 units short of the person, whose
        // transform it is given as its target.
        var follower = new GameObject("Follower");
        follower.transform.position = new Vector3(-5, 0, 0);
        var followerAgent = follower.AddComponent<NavMeshAgent>();
        followerAgent.stoppingDistance = 2;
        var controller = follower.AddComponent<SimpleNavMeshController>();
        EngineHost.SetField(controller, "_agent", followerAgent);
        EngineHost.SetField(controller, "_targeTranform", body.transform);
        return (person, followerAgent);
    }

    /// <summary>water [x z ...]: the water manager keeps its tiles around the follow as it moves through the
    /// given points (default 1234 567, 1245 590, 1480 567) and prints each tile it placed or moved.</summary>
    public static void Water(string[] args)
    {
        // Every argument is a number and pairs make x,z points; the loop condition drops an odd
        // last number, and fewer than two numbers use the default three points.
        var points = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
        if (points.Length < 2) points = new float[] { 1234, 567, 1245, 590, 1480, 567 };
        var water = BuildWater();
        // Empty at first; on the first point the p == 0 short-circuit keeps it from being indexed.
        var before = new Vector3[0];
        for (int p = 0; p + 1 < points.Length; p += 2)
        {
            water.FollowTransform.position = new Vector3(points[p], 0, points[p + 1]);
            // Half a simulated second lets the manager react to the new follow position.
            EngineHost.Run(0.5f);
            // positionToSpawn is a jagged grid; flattening it keeps a fixed cell order, so tiles
            // are compared by index with the previous point.
            var cells = water.positionToSpawn.SelectMany(r => r).ToArray();
            // The counts use Unity's bool conversion, so missing or destroyed tiles are not
            // counted.
            Console.WriteLine($"follow {V(water.FollowTransform.position)}: {cells.Count(c => c.go)} water and {cells.Count(c => c.ground)} ground tiles");
            // All tiles print for the first point; after that, only water tiles whose position
            // changed are printed.
            for (int i = 0; i < cells.Length; i++)
                if (p == 0 || cells[i].go.transform.position != before[i])
                    Console.WriteLine($"  tile {i}: water {V(cells[i].go.transform.position)} ground {V(cells[i].ground.transform.position)}");
            before = cells.Select(c => c.go.transform.position).ToArray();
        }
    }

    public static WaterManager BuildWater()
    {
        var waterPrefab = EngineHost.BuildAsset(() => new GameObject("WaterTile"));
        var groundPrefab = EngineHost.BuildAsset(() => new GameObject("GroundTile"));
        WaterManager water = null;
        EngineHost.Build(() =>
        {
            water = new GameObject("Water").AddComponent<WaterManager>();
            water.FollowTransform = new GameObject("Boat").transform;
            water.WaterPrefab = waterPrefab;
            water.GroundPrefab = groundPrefab;
            // Tiles are kept within a radius of 300 around the follow, and ground tiles sit 10
            // units below their water tiles.
            water.raduis = 300;
            water.spawnGroundOffset = new Vector3(0, -10, 0);
        });
        return water;
    }

    /// <summary>tools: the editor's menu items: LODSetup's SetUp, ScreenShoter's Take Screen, Start Capture and
    /// Take CubeMap, AnimatorSpeed's validate, and AttackAnimatorEvents on a player's and an AI's animator.</summary>
    public static void Tools(string[] args)
    {
        LODSetup lod = null;
        ScreenShoter shoter = null;
        AnimatorSpeed speed = null;
        var prefab = EngineHost.BuildAsset(() => new GameObject("Boat"));
        GameObject house = null;
        // The house is made by the Village scene's builder and loaded additively; the step that
        // follows runs that builder.
        EngineHost.RegisterScene("Village", () => house = new GameObject("House"));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Village", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        EngineHost.Step();
        EngineHost.Build(() =>
        {
            lod = new GameObject("Rock").AddComponent<LODSetup>();
            EngineHost.SetField(lod, "_lodGroup", lod.gameObject.AddComponent<LODGroup>());
            // Creates four children, Rock_LOD0 to Rock_LOD3, each with a MeshRenderer, for SetUp
            // to sort into LOD levels.
            for (int i = 0; i < 4; i++) new GameObject("Rock_LOD" + i).AddComponent<MeshRenderer>().transform.SetParent(lod.transform);
            shoter = new GameObject("ScreenShoter").AddComponent<ScreenShoter>();
            // The capture list mixes an asset prefab, a null entry and a scene object.
            shoter.ObjectsToCapture = new[] { prefab, null, house };
            speed = new GameObject("Bird").AddComponent<AnimatorSpeed>();
            speed.gameObject.AddComponent<Animator>();
            EngineHost.SetField(speed, "speed", 2.5f);
        });
        RunContextMenu(lod, "SetUp");
        // Prints each LOD's first renderer and its transition height.
        foreach (var l in lod.GetComponent<LODGroup>().GetLODs())
            Console.WriteLine($"LOD {l.renderers[0].name} at {l.screenRelativeTransitionHeight:F4}");

        // Takes two screenshots, then starts a capture that runs for a simulated second before the
        // cube map, which gets seven seconds.
        RunContextMenu(shoter, "Take Screen");
        RunContextMenu(shoter, "Take Screen");
        RunContextMenu(shoter, "Start Capture");
        EngineHost.Run(1, 0.1f);
        RunContextMenu(shoter, "Take CubeMap");
        EngineHost.Run(7, 0.1f);
        // Lists the PNG files written to persistentDataPath, sorted by name.
        foreach (var file in Directory.GetFiles(Application.persistentDataPath, "*.PNG").OrderBy(f => f))
            Console.WriteLine($"file {Path.GetFileName(file)} ({new FileInfo(file).Length} bytes)");

        // Shows the animator speed before and after OnValidate, which is called here by hand.
        Console.WriteLine($"animator speed at run time: {speed.GetComponent<Animator>().speed}");
        speed.OnValidate();
        Console.WriteLine($"animator speed after validate: {speed.GetComponent<Animator>().speed}");

        var events = ScriptableObject.CreateInstance<AttackAnimatorEvents>();
        int raised = 0;
        Action count = () => raised++;
        // A counting handler on the static event shows whether each animator's state enter raises
        // it.
        AttackAnimatorEvents.OnDefaultStateEnter += count;
        var player = new GameObject("Player").AddComponent<Animator>();
        var ai = new GameObject("AI").AddComponent<Animator>();
        // The AI's animator has fireEvents off; the second print shows whether that changes the
        // count.
        ai.fireEvents = false;
        events.OnStateEnter(player, default, 0);
        Console.WriteLine($"state entered on the player's animator: raised {raised}");
        events.OnStateEnter(ai, default, 0);
        Console.WriteLine($"state entered on the AI's animator: raised {raised}");
        // Unsubscribing keeps the static event from holding the counter after the job ends.
        AttackAnimatorEvents.OnDefaultStateEnter -= count;
    }
}
