/*
 * A minimal view model with one bindable 角色名 and empty lifecycle hooks; it neither sends nor
 * listens for network events.
 */
using Doozy.Runtime.Signals;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class 模板视图 : BaseViewModel<模板视图>
{
    private string _角色名;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    private void OnSignal(Signal signal)
    {
    }

    protected override void OnStart()
    {
    }

    public string 角色名
    {
        get => _角色名;
        set => SetProperty(ref _角色名, value);
    }

    public override void OnShowStart()
    {
    }
}
