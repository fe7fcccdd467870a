using Doozy.Runtime.UIManager.Containers;
using Peppermint.DataBinding;

/// <summary>
/// Base of every view model: one instance per screen, reachable through Instance. Start hooks the
/// show start of the UIView on the same object to OnShowStart, then calls OnStart.
/// </summary>
public abstract class BaseViewModel<T> : BindableMonoBehaviour where T : BaseViewModel<T>
{
    public static T Instance;

    private ICommand _关闭按钮;
    private ICommand _重置按钮;

    protected virtual void Awake()
    {
        Instance = (T)this;
    }

    protected virtual void Start()
    {
        var view = GetComponent<UIView>();
        if (view != null)
        {
            view.ShowStarted += OnShowStart;
        }
        OnStart();
    }

    protected abstract void OnStart();

    public virtual void OnShowStart()
    {
    }

    public ICommand 关闭按钮
    {
        get => _关闭按钮;
        set => SetProperty(ref _关闭按钮, value);
    }

    public ICommand 重置按钮
    {
        get => _重置按钮;
        set => SetProperty(ref _重置按钮, value);
    }
}
