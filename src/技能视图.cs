/*
 * Builds the skill page's lists. Each time the page starts showing, it asks the server for the
 * skill list. The 洪荒_技能列表 sub-event reply then rebuilds two observable lists, split by each
 * entry's activated flag, and updates the activated count. The handler is registered only while
 * the component is enabled. Each row carries a command that requests that skill's details by Id,
 * and 技能详情视图 listens for the sub-event of the same name.
 */
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class 技能视图 : BaseViewModel<技能视图>
{
    /// <summary>
    /// Holds rows whose flag under key 13 is true; the list is rebuilt from scratch on every list
    /// reply.
    /// </summary>
    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();
    /// <summary>
    /// Backing field for 已激活数量, set to 已激活列表.Count at the end of each reply.
    /// </summary>
    private int _已激活数量;

    void OnEnable()
    {
        // The handler is subscribed here and removed in OnDisable, so it is registered once per
        // enable cycle and never runs while the view is disabled.
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_技能列表, On洪荒_技能列表);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_技能列表, On洪荒_技能列表);
    }

    protected override void OnStart()
    {
    }

    private void On洪荒_技能列表(ExitGames.Client.Photon.EventData response)
    {
        // Both lists are cleared before reading, so a reply without key 1 leaves them empty and
        // sets the count to 0.
        已激活列表.Clear();
        未激活列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList items))
        {
            // Each element is cast to Dictionary<byte, object>, and an element of any other type
            // throws during the loop.
            foreach (Dictionary<byte, object> item in items)
            {
                // The TryReadDic results are not checked, so whatever each out variable holds
                // afterwards is used as is.
                GameUtils.TryReadDic(item, 0, out ObjectId id);
                GameUtils.TryReadDic(item, 3, out string 名字);
                GameUtils.TryReadDic(item, 2, out string 分类);
                GameUtils.TryReadDic(item, 5, out int 拥有数量);
                GameUtils.TryReadDic(item, 4, out int 等级);
                GameUtils.TryReadDic(item, 13, out bool 已激活);
                GameUtils.TryReadDic(item, 7, out QualityTypeCode 品质);

                var vm = new ItemViewModel
                {
                    Id = id,
                    名字 = 名字,
                    拥有数量 = 拥有数量,
                    品质 = 品质,
                    颜色 = Color.red,
                    分类 = 分类,
                    等级 = 等级,
                };
                // The row's final color comes from its quality through ToQualityColor.
                vm.颜色 = GameUtils.ToQualityColor(品质);
                // The lambda captures this row's vm, so each button sends its own Id.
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
        // The count is set once after the loop; for example, 3 activated and 5 inactive entries
        // give 3.
        已激活数量 = 已激活列表.Count;
    }

    private void 点击按钮(ItemViewModel vm)
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_技能详情, new object[] { vm.Id });
    }

    public int 已激活数量
    {
        get => _已激活数量;
        set => SetProperty(ref _已激活数量, value);
    }

    public override void OnShowStart()
    {
        // The list is requested again on every show, so the rows reflect the newest reply.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_技能列表);
    }

    /// <summary>
    /// Holds one list row. Each setter goes through SetProperty so bound UI updates; this view
    /// never fills 升级需要数量.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;
        private Color _颜色;
        private string _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

        public Color 颜色
        {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }

        public string 分类
        {
            get => _分类;
            set => SetProperty(ref _分类, value);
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
