// Stand-in for the Unity engine: the host's side. It registers scenes and resources, loads scenes,
// steps frames (the engine's frame loop), sets input, clicks GUI buttons, reads what was drawn and
// resets everything between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<MonoBehaviour> pendingAwake;
        static string pendingLoad;
        static bool pendingAdditive;
        static AsyncOperation pendingOperation;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static GameObject mouseOver, mousePressed;
        /// <summary>What the scripts logged as errors, and the exceptions their messages threw.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>True once a script called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner; public readonly string method; public float time; public readonly float rate;
            public Invocation(MonoBehaviour o, string m, float t, float r) { owner = o; method = m; time = t; rate = r; }
        }

        static Host() { Reset(); }

        /// <summary>Forgets every object, scene, resource, input and time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g && g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); scenes.Clear(); resources.Clear();
            touching.Clear(); Errors.Clear(); pendingAwake = null; pendingLoad = null; pendingOperation = null;
            mouseOver = mousePressed = null; QuitRequested = false;
            Time.Reset(); Input.Reset(); GUI.Reset(); Application.loadedLevel = -1; Application.loadedLevelName = "";
            Physics.Reset(); QualitySettings.currentLevel = QualityLevel.Fantastic; RenderSettings.Reset();
            AudioListener.volume = 1f; AudioListener.pause = false; Screen.lockCursor = false; Screen.showCursor = true;
        }

        /// <summary>A scene: its name and the code that creates its objects. Its index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        /// <summary>What Resources.Load returns for that path; a GameObject becomes a prefab outside the scene.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
                foreach (Transform t in go.transform.SelfAndDescendants()) objects.Remove(t.gameObject);
            resources[path] = asset;
        }
        /// <summary>Runs code that creates objects the way a scene does: Awake and OnEnable come after it, with every field set.</summary>
        public static void Build(Action build)
        {
            bool outer = pendingAwake == null;
            if (outer) pendingAwake = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                if (outer)
                {
                    List<MonoBehaviour> list = pendingAwake;
                    pendingAwake = null;
                    foreach (MonoBehaviour mb in list)
                        if (mb && objects.Contains(mb.gameObject)) Awaken(mb);
                }
            }
        }
        /// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
        public static void LoadScene(string name) { Application.LoadLevel(name); FinishLoad(); }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetButton(string name, bool down) { Input.Set(Input.buttons, name, down); }
        public static void SetKey(KeyCode key, bool down) { Input.Set(Input.keys, key.ToString(), down); }
        public static void SetMouseButton(int button, bool down) { Input.Set(Input.buttons, "mouse" + button, down); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        /// <summary>Clicks, in the next OnGUI pass, the button whose text, tooltip or texture name is this.</summary>
        public static void ClickButton(string text) { GUI.clicks.Add(text); }
        /// <summary>The texts and texture names drawn by the last OnGUI pass.</summary>
        public static IReadOnlyList<string> Drawn { get { return GUI.drawn; } }

        /// <summary>Runs frames of the engine's loop, each deltaTime seconds long.</summary>
        public static void Step(int frames = 1, float deltaTime = 0.02f)
        {
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }
        /// <summary>Steps until the condition holds, at most maxFrames frames; tells whether it held.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames, float deltaTime = 0.02f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
            }
            return condition();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>();
        }
        static void Send(string message, Func<MonoBehaviour, bool> filter = null)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb && mb.enabled && mb.started && mb.gameObject.activeInHierarchy && (filter == null || filter(mb)))
                    Call(mb, message, null, false);
        }
        static void Starts()
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb && mb.awoken && !mb.started && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start", null, false);
                }
        }

        static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Starts();
            float frameDelta = Time.deltaTime;
            // Unlike Unity, the fixed steps per frame are not capped by a maximum delta time, so
            // one long frame runs every FixedUpdate it covers.
            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1E-05f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Resume(c => c.current is WaitForFixedUpdate);
            }
            Time.deltaTime = frameDelta;
            // Trigger events are worked out once per frame after all fixed steps, not after each
            // physics step as in Unity, so a frame with several fixed steps sends one
            // OnTriggerStay per pair, not several.
            if (frameDelta > 0f) Triggers();
            MouseEvents();
            Starts();
            Send("Update");
            foreach (Invocation inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || inv.time > Time.time) continue;
                if (!inv.owner || !inv.owner.gameObject.activeInHierarchy) { invokes.Remove(inv); continue; }
                if (inv.rate >= 0f) inv.time += Mathf.Max(inv.rate, 1E-04f); else invokes.Remove(inv);
                Call(inv.owner, inv.method, null, false);
            }
            Resume(c => !(c.current is WaitForFixedUpdate) && !(c.current is WaitForEndOfFrame) && c.steppedFrame != Time.frameCount
                        && (!(c.current is WaitForSeconds) || Time.time >= c.resumeTime)
                        && (!(c.current is Coroutine child) || child.finished)
                        && (!(c.current is AsyncOperation op) || op.isDone));
            foreach (Animation a in objects.ToList().Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Animation>()))
                if (a.enabled) a.Advance(Time.deltaTime);
            Send("LateUpdate");
            foreach (Camera cam in Camera.allCameras)
            {
                cam.gameObject.SendMessage("OnPreCull", null, SendMessageOptions.DontRequireReceiver);
                cam.gameObject.SendMessage("OnPreRender", null, SendMessageOptions.DontRequireReceiver);
                cam.gameObject.SendMessage("OnPostRender", null, SendMessageOptions.DontRequireReceiver);
                foreach (MonoBehaviour fx in cam.GetComponents<MonoBehaviour>().Where(b => b.enabled && b.started))
                {
                    MethodInfo m = fx.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    // OnRenderImage gets null for both textures in this stub, whereas Unity passes
                    // the source and destination render textures.
                    try { m?.Invoke(fx, new object[] { null, null }); }
                    catch (TargetInvocationException e) { Report(e.InnerException); }
                }
            }
            GUI.BeginPass();
            Send("OnGUI");
            GUI.EndPass();
            Resume(c => c.current is WaitForEndOfFrame);
            // Delayed and pending destroys run here only after OnGUI and end-of-frame coroutines,
            // whereas Unity destroys objects after the Update loop and before rendering.
            foreach (var d in destroys.ToList())
                if (d.Value <= Time.time) { destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
            coroutines.RemoveAll(c => c.finished);
            FinishLoad();
            Input.EndFrame();
        }

        // ---- messages ----
        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
        }
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }
        /// <summary>Calls a method by name; its result (a coroutine's IEnumerator is not started).</summary>
        internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) throw new MissingMethodException(mb.GetType().Name, name);
            ParameterInfo[] ps = m.GetParameters();
            return m.Invoke(mb, ps.Length == 0 ? null : new[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
        }
        /// <summary>Sends a message: calls the method if the behaviour has it, starting a coroutine if it returns one.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = Invoke(mb, name, arg, hasArg);
                if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }
        static void Report(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Errors.Add(text);
            Console.WriteLine(text);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner, methodName = name };
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        static void Advance(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext()) { c.finished = true; return; }
                c.current = c.routine.Current;
                if (c.current is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            }
            catch (Exception e) { c.finished = true; Report(e); }
        }
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.finished) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.finished = true; continue; }
                if (ready(c)) Advance(c);
            }
        }

        // ---- life cycle ----
        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            if (pendingAwake != null) { pendingAwake.Add(mb); return; }
            if (!mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Call(mb, "Awake", null, false);
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
        }
        internal static void Activated(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.awoken) Awaken(mb);
                        else if (mb.enabled) Call(mb, "OnEnable", null, false);
        }
        internal static void Deactivating(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null, false);
                        foreach (Coroutine c in coroutines.Where(c => c.owner == mb)) c.finished = true;
                    }
        }
        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivating(go);
                List<Transform> all = go.transform.SelfAndDescendants().ToList();
                foreach (Transform t in all)
                    foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Call(mb, "OnDestroy", null, false);
                go.transform.SetParent(null, false);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored silently in this stub; Unity logs an error for
                // it.
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable", null, false);
                    Call(mb, "OnDestroy", null, false);
                    foreach (Coroutine co in coroutines.Where(co => co.owner == mb)) co.finished = true;
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is Component comp)
            {
                GameObject copy = (GameObject)Clone(comp.gameObject, position, rotation);
                int index = comp.gameObject.components.IndexOf(comp);
                return copy.components[index];
            }
            if (!(original is GameObject source))
            {
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.Renew();
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            List<MonoBehaviour> created = new List<MonoBehaviour>();
            GameObject root = CopyHierarchy(source, null, map, created);
            foreach (MonoBehaviour mb in created) Remap(mb, map);
            root.name = source.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (MonoBehaviour mb in created) Awaken(mb);
            return root;
        }
        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> created)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy;
                if (c is MonoBehaviour)
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    created.Add((MonoBehaviour)copy);
                }
                else
                {
                    copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                    copy.Renew();
                    copy.CopyFrom(c);
                }
                copy.go = go;
                if (copy is Behaviour b) b.enabledValue = ((Behaviour)c).enabledValue;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyHierarchy(child.gameObject, go.transform, map, created);
            return go;
        }
        static void Remap(MonoBehaviour copy, Dictionary<Object, Object> map)
        {
            MonoBehaviour source = (MonoBehaviour)map.First(kv => kv.Value == copy).Key;
            // Only public fields that are not readonly or NonSerialized are copied to the clone;
            // unlike Unity, private fields marked SerializeField keep whatever the constructor
            // gave them.
            for (Type t = copy.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && f.IsPublic)
                        f.SetValue(copy, CopyValue(f.GetValue(source), map));
        }
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    IList l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(CopyValue(item, map));
                    return l;
            }
            Type type = value.GetType();
            if (type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        // ---- scenes ----
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }
        internal static int SceneCount { get { return scenes.Count; } }
        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            if (SceneIndex(name) < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered"); return new AsyncOperation { done = true }; }
            pendingLoad = name; pendingAdditive = additive;
            return pendingOperation = new AsyncOperation();
        }
        static void FinishLoad()
        {
            if (pendingLoad == null) return;
            string name = pendingLoad; bool additive = pendingAdditive; AsyncOperation op = pendingOperation;
            pendingLoad = null; pendingOperation = null;
            if (!additive)
                foreach (GameObject go in objects.Where(g => g && g.transform.parent == null && !g.keepOnLoad).ToList())
                    DestroyNow(go);
            int index = SceneIndex(name);
            if (!additive)
            {
                Application.loadedLevel = index;
                Application.loadedLevelName = name;
            }
            Build(scenes[index].Value);
            if (!additive)
            {
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.awoken) Call(mb, "OnLevelWasLoaded", index, true);
            }
            op.done = true;
        }

        // ---- physics events ----
        static void Triggers()
        {
            List<Collider> colliders = Physics.Active().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders)
                {
                    if (other == trigger || other.gameObject == trigger.gameObject) continue;
                    if (other.isTrigger && !(other.attachedRigidbody || trigger.attachedRigidbody)) continue;
                    if (!(other.attachedRigidbody || trigger.attachedRigidbody || other is CharacterController)) continue;
                    if (Physics.GetIgnoreLayerCollision(trigger.gameObject.layer, other.gameObject.layer)) continue;
                    // Overlap is tested on bounding boxes, not on the colliders' real shapes as in
                    // Unity, so for example a sphere trigger counts a touch near its box corners.
                    if (trigger.bounds.Intersects(other.bounds)) now.Add((trigger, other));
                }
            foreach (var pair in now)
            {
                string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                Notify(pair.Item1, pair.Item2, message);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
                if (pair.Item1 && pair.Item2) Notify(pair.Item1, pair.Item2, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }
        static void Notify(Collider trigger, Collider other, string message)
        {
            if (trigger) trigger.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (trigger && other) other.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>Sends OnCollisionEnter to both objects, as a landing rigidbody does.</summary>
        public static void Collide(Collider a, Collider b, Vector3 velocity)
        {
            // The stub's frame loop never detects collisions itself: OnCollisionEnter is sent only
            // when this method is called, and OnCollisionStay and OnCollisionExit are never sent,
            // unlike Unity's physics.
            a.gameObject.SendMessage("OnCollisionEnter", new Collision(b, velocity), SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage("OnCollisionEnter", new Collision(a, velocity), SendMessageOptions.DontRequireReceiver);
        }

        static void MouseEvents()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            RaycastHit info;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out info, Mathf.Infinity, ~(1 << 2)))
                hit = info.collider.gameObject;
            if (mouseOver != hit)
            {
                if (mouseOver) mouseOver.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
                mouseOver = hit;
                if (hit) hit.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
            }
            if (hit) hit.SendMessage("OnMouseOver", null, SendMessageOptions.DontRequireReceiver);
            // Unity also sends OnMouseDrag each frame while the button stays held over a pressed
            // object; this stub never sends it.
            if (Input.GetMouseButtonDown(0) && hit) { mousePressed = hit; hit.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver); }
            if (Input.GetMouseButtonUp(0) && mousePressed)
            {
                mousePressed.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
                if (mousePressed == hit) hit.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
                mousePressed = null;
            }
        }
    }
}
