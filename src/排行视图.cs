/*
 * Shows the tower ranking. On every show it requests the ranking, and the sub-event reply replaces
 * ItemList with one row per entry holding rank, name and floor count. Rows keep the order the
 * reply gives, and nothing here sorts by 名次. The handler is registered only while the component is
 * enabled.
 */
using Hope.Common.Code;
using Peppermint.DataBinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 排行视图 : BaseViewModel<排行视图>
{
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.排行榜_通天塔排行榜, On排行榜_通天塔排行榜);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.排行榜_通天塔排行榜, On排行榜_通天塔排行榜);
    }

    protected override void OnStart()
    {
    }

    private void On排行榜_通天塔排行榜(ExitGames.Client.Photon.EventData response)
    {
        // The list is cleared first, so a reply lacking key 1 leaves it empty.
        ItemList.Clear();
        Debug.LogFormat("排行");
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList items))
        {
            Debug.LogFormat("排行" + items.Count);
            // Each element is cast to Dictionary<byte, object>, and any other type throws.
            foreach (Dictionary<byte, object> item in items)
            {
                GameUtils.TryReadDic(item, 1, out int 名次);
                GameUtils.TryReadDic(item, 3, out string 名字);
                GameUtils.TryReadDic(item, 4, out int 层数);
                ItemList.Add(new ItemViewModel { 名字 = 名字, 名次 = 名次, 层数 = 层数 });
            }
        }
    }

    public override void OnShowStart()
    {
        Debug.LogFormat("排行榜_通天塔排行榜 onshowstart");
        NetworkFactory.SendOperationEvent(OperationEventCode.排行榜_通天塔排行榜);
    }

    /// <summary>
    /// A plain bindable row with no commands.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        private string _名字;
        private int _名次;
        private int _层数;

        public string 名字
        {
            get => _名字;
            set => SetProperty(ref _名字, value);
        }

        public int 名次
        {
            get => _名次;
            set => SetProperty(ref _名次, value);
        }

        public int 层数
        {
            get => _层数;
            set => SetProperty(ref _层数, value);
        }
    }
}
