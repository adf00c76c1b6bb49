// Stand-in for the viewer engine (a CAD renderer that cannot be had here): the managers of what a document's view shows; they record each change and raise the events the program listens for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

namespace IEdw
{
    /// <summary>
    /// Saved views of a document: the seven standard orientations first, then the document's own
    /// ("3dvw_name_configuration" for 3D views, "nmvw_name" for named views).
    /// </summary>
    public class IEdw_3DViewsMgr
    {
        private readonly IEdw_Doc mDoc;

        internal IEdw_3DViewsMgr(IEdw_Doc doc)
        {
            mDoc = doc;
        }

        public List<string> Views { get; } = new List<string> { "Front", "Back", "Left", "Right", "Top", "Bottom", "Isometric" };

        /// <summary>
        /// Display state to show with a view, by index in Views; a view without one shows none.
        /// </summary>
        public Dictionary<int, string> DisplayStates { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Annotation views to show with a view, by index in Views.
        /// </summary>
        public Dictionary<int, List<int>> AnnotIds { get; } = new Dictionary<int, List<int>>();

        /// <summary>
        /// The index in Views of the view shown, or -1 for none.
        /// </summary>
        public int Current3dView { get; private set; } = -1;

#pragma warning disable CS0067 // raised by the renderer on the user's picks and drags, which the stand-in has none of
        public event Action<bool> SectionSelection;

        public event Action OnDragEnd;

        public event Action<string> ExplodeSelection;

        public event Action<string> MBVSelection;
#pragma warning restore CS0067

        /// <summary>
        /// The picture of the index-th "3dvw_" entry: blank, as nothing is rendered.
        /// </summary>
        public Bitmap GetBitmap(int index)
        {
            return BlankImage.Create();
        }

        public void Set3dView(int index)
        {
            Current3dView = index;
        }

        /// <summary>
        /// The configuration of a "3dvw_" entry, otherwise the active one.
        /// </summary>
        public string GetConfigToShow(int index)
        {
            if (index >= 0 && index < Views.Count && Views[index].StartsWith("3dvw_"))
                return ConfigOf(Views[index]);
            return mDoc.GetConfigMgr().ActiveConfig.Name;
        }

        public string GetDisplayStateToShow(int index)
        {
            return DisplayStates.TryGetValue(index, out string displayState) ? displayState : "";
        }

        public List<int> GetAnnotIdsToShow(int index)
        {
            return AnnotIds.TryGetValue(index, out List<int> ids) ? ids : new List<int>();
        }

        /// <summary>
        /// The text after the last underscore of a view entry.
        /// </summary>
        internal static string ConfigOf(string view)
        {
            return view.Substring(view.LastIndexOf('_') + 1);
        }
    }

    /// <summary>
    /// The walk through the seven standard orientations.
    /// </summary>
    public class IEdw_ViewingMgr
    {
        private const int StandardViewCount = 7;

        public delegate void ViewChangeCompleteDelegate();

        public event ViewChangeCompleteDelegate OnViewChangeCompleted;

        /// <summary>
        /// The index of the standard view shown, or -1 for none.
        /// </summary>
        public int CurrentView { get; private set; } = -1;

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Plays the walk through every standard view; with nothing to render it ends at once, on
        /// the last view.
        /// </summary>
        public void ViewsPlay()
        {
            IsPlaying = true;
            ChangeView(StandardViewCount - 1);
        }

        public void ViewsStop()
        {
            IsPlaying = false;
        }

        public void ViewsNext()
        {
            ChangeView((CurrentView + 1) % StandardViewCount);
        }

        public void ViewsPrevious()
        {
            ChangeView(CurrentView <= 0 ? StandardViewCount - 1 : CurrentView - 1);
        }

        private void ChangeView(int view)
        {
            CurrentView = view;
            EngineEvents.RaiseLater(() =>
            {
                IsPlaying = false;
                OnViewChangeCompleted?.Invoke();
            });
        }
    }

    public class IEdw_AnimationMgr
    {
        public delegate void AnimationCompleteDelegate();

        public delegate void AnimationStartDelegate();

        public event AnimationCompleteDelegate OnAnimationCompleted;

        public event AnimationStartDelegate OnAnimationStarted;

        /// <summary>
        /// The names of the document's animations.
        /// </summary>
        public List<string> Animations { get; } = new List<string>();

        public string ActiveAnimationName { get; set; }

        public float Speed { get; set; } = 1.0f;

        /// <summary>
        /// 0 plays once, 1 loops, 2 plays back and forth.
        /// </summary>
        public int LoopType { get; set; }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
            OnAnimationStarted?.Invoke();
        }

        public void Stop()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            OnAnimationCompleted?.Invoke();
        }

        /// <summary>
        /// Stops the active animation and puts it back at its start.
        /// </summary>
        public void Reset()
        {
            Stop();
        }
    }

    public class IEdw_AnnotationMgr
    {
        private const string ViewLayerPrefix = "anvw_";

        public delegate void DragEndDelegate();

        public delegate void Toggle2dModelDelegate();

#pragma warning disable CS0067 // raised by the renderer on the user's drags and clicks, which the stand-in has none of
        public event DragEndDelegate OnDragEnd;

        public event Toggle2dModelDelegate OnToggle2DModel;
#pragma warning restore CS0067

        /// <summary>
        /// Annotation views by ID, each with its layers and whether they are shown; the view's own
        /// layer is named "anvw_" and the view's name.
        /// </summary>
        public Dictionary<int, Dictionary<string, bool>> Views { get; } = new Dictionary<int, Dictionary<string, bool>>();

        /// <summary>
        /// The annotation view the model was last turned to, or -1.
        /// </summary>
        public int OrientedAnnotationIndex { get; private set; } = -1;

        public void OrientToAnnotationIndex(int index)
        {
            OrientedAnnotationIndex = index;
        }

        /// <summary>
        /// Shows an annotation view. The component path names the assembly component the view
        /// belongs to; the stand-in keeps one set of layers per view.
        /// </summary>
        public void SetAnnotationLayer(int viewId, string compPath)
        {
            ShowView(viewId, true);
        }

        public void UnsetAnnotationLayer(int viewId, string compPath)
        {
            ShowView(viewId, false);
        }

        /// <summary>
        /// The IDs of the annotation views shown.
        /// </summary>
        public List<int> GetVisibleAnnotsOnConfigChange()
        {
            return Views.Where(v => v.Value.Any(layer => layer.Key.StartsWith(ViewLayerPrefix) && layer.Value)).Select(v => v.Key).ToList();
        }

        private void ShowView(int viewId, bool shown)
        {
            if (!Views.TryGetValue(viewId, out Dictionary<string, bool> layers))
                return;
            // Only changed values are written: the program calls this while going through the
            // layers, which a write would end.
            foreach (string layer in layers.Keys.Where(l => l.StartsWith(ViewLayerPrefix) && layers[l] != shown).ToList())
                layers[layer] = shown;
        }
    }

    /// <summary>
    /// Model break views of a document, by name.
    /// </summary>
    public class IEdw_MBVMgr
    {
        private readonly HashSet<string> mBroken = new HashSet<string>();

        public List<string> MBVs { get; } = new List<string>();

        public bool HasMBVs => MBVs.Count > 0;

        /// <summary>
        /// Raised with a view's name and 1 when it is broken, 0 when it is not.
        /// </summary>
        public event Action<string, long> OnMBVChanged;

        public bool IsBroken(string name)
        {
            return mBroken.Contains(name);
        }

        public void ModelBreakOrUnbreak(string name, bool broken)
        {
            if (broken)
                mBroken.Add(name);
            else
                mBroken.Remove(name);
            EngineEvents.RaiseLater(() => OnMBVChanged?.Invoke(name, broken ? 1 : 0));
        }

        public void ResetMBV(string name)
        {
            mBroken.Remove(name);
        }

        public void CollapseAllMBVViews()
        {
            mBroken.Clear();
        }
    }

    /// <summary>
    /// Exploded views of an assembly, by name.
    /// </summary>
    public class IEdw_ExplodeMgr
    {
        public List<string> Explodes { get; } = new List<string>();

        public bool HasExplodes => Explodes.Count > 0;

        /// <summary>
        /// How far the model is exploded, from 0 to 1.
        /// </summary>
        public double SliderRatio { get; set; }

        public double GetHoopsSliderRatio()
        {
            return SliderRatio;
        }

        /// <summary>
        /// The explode applied to the model; null when none is.
        /// </summary>
        public string ActiveExplode { get; private set; }

        /// <summary>
        /// Applies the named explode; null or an unknown name collapses the model.
        /// </summary>
        public void ShowExplode(string name)
        {
            ActiveExplode = Explodes.Contains(name) ? name : null;
        }
    }

    /// <summary>
    /// The magnifying window over the view.
    /// </summary>
    public class IEdw_MagnifierMgr
    {
        public delegate void HoopsMagnifierWindowPositionChangedDelegate(long x, long y);

#pragma warning disable CS0067 // raised by the renderer as the user moves the magnifier, which the stand-in has none of
        public event HoopsMagnifierWindowPositionChangedDelegate OnHoopsMagnifierPosChanged;
#pragma warning restore CS0067

        public double MagnifierValue { get; private set; }

        public bool SectionInMagnifyingWindow { get; private set; }

        /// <summary>
        /// 0 hidden lines, 1 wireframe, 2 shaded with edges.
        /// </summary>
        public int RenderMode { get; private set; }

        /// <summary>
        /// 0 blend, 1 clear, 2 invisible.
        /// </summary>
        public int BackgroundMode { get; private set; }

        /// <summary>
        /// 1 when a light is inserted, 0 when not.
        /// </summary>
        public int Light { get; private set; }

        /// <summary>
        /// Told when the user has finished moving the magnifier; the stand-in has nothing to redraw.
        /// </summary>
        public void MagnifierWindowChangeDone()
        {
        }

        public void SetMagnifierValue(double value)
        {
            MagnifierValue = value;
        }

        public void StartSectionInMagnifyingWindow(bool start)
        {
            SectionInMagnifyingWindow = start;
        }

        public void SetRenderModeForMagnifier(int mode)
        {
            RenderMode = mode;
        }

        public void SetMagnifierBackgroundMode(int mode)
        {
            BackgroundMode = mode;
        }

        public void InsertLight(int light)
        {
            Light = light;
        }
    }

    /// <summary>
    /// How the stand-in reports a change that the renderer would finish after the call asking for
    /// it has returned.
    /// </summary>
    internal static class EngineEvents
    {
        /// <summary>
        /// Posts the raise to the caller's synchronization context (the UI thread), or raises at
        /// once where there is none.
        /// </summary>
        internal static void RaiseLater(Action raise)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null)
                raise();
            else
                context.Post(state => raise(), null);
        }
    }
}
