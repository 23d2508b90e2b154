/*
 * Base for the screens UIManager stacks. rootView holds the visible content: it starts inactive in
 * Awake and is toggled by Show and Hide. Those two methods also raise the serialized showBegin and
 * hideBegin events through overridable hooks and set optional animator triggers. OnAwake and
 * OnStart let subclasses add startup code while the root is still hidden.
 */
using UnityEngine;
using UnityEngine.Events;

public class WindowUI : MonoBehaviour
{
    [SerializeField]
    protected EScreenType screenType;

    [SerializeField]
    private GameObject rootView;

    [SerializeField]
    private UnityEvent hideBegin;
    [SerializeField]
    private UnityEvent showBegin;

    [SerializeField]
    private Animator animatorUI;

    /// <summary>
    /// Hashed once and shared by all windows, so triggers are set by id rather than by string on
    /// each call.
    /// </summary>
    private static int show_id = Animator.StringToHash("show");
    private static int hide_id = Animator.StringToHash("hide");

    public EScreenType ScreenType
    {
        get
        {
            return screenType;
        }
    }

    protected virtual void Awake()
    {
        // The root starts hidden, so a freshly instantiated screen stays invisible until Show is
        // called.
        rootView.SetActive(false);

        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }

    protected virtual void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {

    }

    public virtual void Show()
    {
        rootView.SetActive(true);
        OnShowBegin();

        if (animatorUI)
        {
            animatorUI.SetTrigger(show_id);
            // Advances the animator by one frame's time right away, so the show trigger is applied
            // on this frame rather than the next.
            animatorUI.Update(Time.deltaTime);
        }
    }

    public virtual void Hide()
    {
        OnHideBegin();

        if (animatorUI)
        {
            animatorUI.SetTrigger(hide_id);
        }

        rootView.SetActive(false);
    }

    public virtual void ForceHide()
    {
        // Skips OnHideBegin and the animator and only deactivates the root.
        rootView.SetActive(false);
    }

    public virtual void GoBack()
    {
        UIManager.GoBack();
    }

    protected virtual void OnHideBegin()
    {
        Debug.Log("Call on hide...");
        hideBegin.Invoke();
    }

    protected virtual void OnShowBegin()
    {
        showBegin.Invoke();
    }
}
