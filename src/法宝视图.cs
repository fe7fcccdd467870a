/*
 * Builds the magic-treasure page's lists. On each show it requests the treasure list, and the
 * 洪荒_法宝列表 sub-event reply rebuilds the activated and inactive lists, split by the flag under key
 * 13, then updates the activated count. Unlike the skill list, each row also carries 升级需要数量 from
 * key 6, and its button sends the activation operation directly with the row's Id instead of
 * opening a detail view. The handler is registered only while the component is enabled.
 */
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 法宝视图 : BaseViewModel<法宝视图>
{
    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Backing field for 已激活数量, set to 已激活列表.Count after each reply.
    /// </summary>
    private int _已激活数量;

    void OnEnable()
    {
        // The handler is removed in OnDisable, so replies that arrive while the component is
        // disabled are ignored.
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_法宝列表, On洪荒_法宝列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_法宝列表, On洪荒_法宝列表);
    }

    protected override void OnStart()
    {
    }

    private void On洪荒_法宝列表(ExitGames.Client.Photon.EventData response)
    {
        // Both lists are cleared first, so a reply lacking key 1 leaves them empty and the count
        // 0.
        已激活列表.Clear();
        未激活列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList items))
        {
            // Each element is cast to Dictionary<byte, object>, and any other type throws inside
            // the loop.
            foreach (Dictionary<byte, object> item in items)
            {
                // The read results are not checked, so each local keeps whatever TryReadDic left
                // in it.
                GameUtils.TryReadDic(item, 0, out ObjectId id);
                GameUtils.TryReadDic(item, 2, out string 分类);
                GameUtils.TryReadDic(item, 3, out string 名字);
                GameUtils.TryReadDic(item, 4, out int 等级);
                GameUtils.TryReadDic(item, 13, out bool 已激活);
                GameUtils.TryReadDic(item, 7, out QualityTypeCode 品质);
                GameUtils.TryReadDic(item, 5, out int 拥有数量);
                GameUtils.TryReadDic(item, 6, out int 升级需要数量);

                var vm = new ItemViewModel
                {
                    Id = id,
                    分类 = 分类,
                    名字 = 名字,
                    等级 = 等级,
                    品质 = 品质,
                    拥有数量 = 拥有数量,
                    升级需要数量 = 升级需要数量,
                    颜色 = Color.red
                };
                // The color comes from the quality already stored on vm, so the row shows its
                // quality color.
                vm.颜色 = GameUtils.ToQualityColor(vm.品质);
                // The lambda captures this vm, so each row's button activates its own treasure.
                vm.按钮 = new DelegateCommand(() =>
                {
                    点击按钮(vm);
                });
                if (已激活)
                {
                    已激活列表.Add(vm);
                }
                else
                {
                    未激活列表.Add(vm);
                }
            }
        }
        // For example, 2 activated and 4 inactive entries set the count to 2.
        已激活数量 = 已激活列表.Count;
    }

    private void 点击按钮(ItemViewModel vm)
    {
        // Sends activation straight away, with no confirmation step and no local change to the
        // lists.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_激活法宝, new object[] { vm.Id });
    }

    public int 已激活数量
    {
        get => _已激活数量;
        set => SetProperty(ref _已激活数量, value);
    }

    public override void OnShowStart()
    {
        // Logs, then requests a fresh list on every show.
        Debug.LogFormat("洪荒_法宝列表A");
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_法宝列表
            );
    }

    /// <summary>
    /// One treasure row; each setter notifies bindings through SetProperty.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        private string _分类;
        private Color _颜色;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

        public string 分类
        {
            get => _分类;
            set => SetProperty(ref _分类, value);
        }

        public Color 颜色
        {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }

        public string 名字
        {
            get => _名字;
            set => SetProperty(ref _名字, value);
        }

        public int 等级
        {
            get => _等级;
            set => SetProperty(ref _等级, value);
        }

        public int 拥有数量
        {
            get => _拥有数量;
            set => SetProperty(ref _拥有数量, value);
        }

        public int 升级需要数量
        {
            get => _升级需要数量;
            set => SetProperty(ref _升级需要数量, value);
        }

        public QualityTypeCode 品质
        {
            get => _品质;
            set => SetProperty(ref _品质, value);
        }

        public ICommand 按钮
        {
            get => _按钮;
            set => SetProperty(ref _按钮, value);
        }
    }
}
