/*
 * Shows the detail page for one shop item and sends purchase requests for it. OnEnable subscribes
 * On详情 to the item-detail sub-event. Each such event copies the item's id, name, description,
 * price, quality color and attribute rows into bindable properties, then shows the Doozy view that
 * OnStart looked up. The six purchase commands built in OnStart all call 点击购买, which sends the
 * stored Id with a quantity, so a purchase refers to the item that the latest detail event loaded.
 */
using Peppermint.DataBinding;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hope.Common.Code;
using ExitGames.Client.Photon;




public class 商店详情视图 : BaseViewModel<商店详情视图>
{
        
       /// <summary>
       /// These are the quantities sent by the first three purchase commands, and Unity can change
       /// them per instance because they are public fields. Commands 4 to 6 send the fixed values
       /// 4, 5 and 6.
       /// </summary>
       public int 购买数量1 = 1;
       public int 购买数量2 = 10;
       public int 购买数量3 = 100;

        
        private Doozy.Runtime.UIManager.Containers.UIView _view;
        public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();
        /// <summary>
        /// Item id sent with every purchase. It starts at 0, and each detail event overwrites it
        /// with the id from key 0.
        /// </summary>
        public int Id;
        /// <summary>
        /// 名字颜色
        /// </summary>
        private Color _颜色;

        /// <summary>
        /// 属性或技能描述
        /// </summary>
        private string _描述;

        /// <summary>
        /// 商品名称
        /// </summary>
        private string _名字;

        /// <summary>
        /// 等级信息
        /// </summary>
        private int _等级;

        /// <summary>
        /// 价格
        /// </summary>
        private int _价格;
        /// <summary>
        /// 购买按钮1
        /// </summary>
        private ICommand _购买按钮1;
        /// <summary>
        /// 购买按钮2
        /// </summary>
        private ICommand _购买按钮2;
        /// <summary>
        /// 购买按钮3
        /// </summary>
        private ICommand _购买按钮3;
        /// <summary>
        /// 购买按钮4
        /// </summary>
        private ICommand _购买按钮4;
        /// <summary>
        /// 购买按钮5
        /// </summary>
        private ICommand _购买按钮5;
        /// <summary>
        /// 购买按钮6
        /// </summary>
        private ICommand _购买按钮6;
        protected override void OnStart()
        {

            //找到商店详情页面
            _view = Doozy.Runtime.UIManager.Containers.UIView.database.FirstOrDefault(p => p.Id.Category == "详情页" && p.Id.Name == "商店详情");
            if (_view == null)
            {
                Debug.LogErrorFormat("{0}页面丢失", this.GetType().Name);
            }

            // Each lambda reads its quantity field when clicked, not when built, so a change to
            // 购买数量1 after start still applies to the next purchase.
            购买按钮1 = new DelegateCommand(() =>
            {
                点击购买(购买数量1);
            });

            购买按钮2 = new DelegateCommand(() =>
            {
                点击购买(购买数量2);
            });

            购买按钮3 = new DelegateCommand(() =>
            {
                点击购买(购买数量3);
            });

            购买按钮4 = new DelegateCommand(() =>
            {
                点击购买(4);
            });

            购买按钮5 = new DelegateCommand(() =>
            {
                点击购买(5);
            });

            购买按钮6 = new DelegateCommand(() =>
            {
                点击购买(6);
            });

            关闭按钮 = new DelegateCommand(On关闭按钮);
        }
        private void 点击购买(int amount)
        {
            // The amount is sent together with whatever Id holds at click time, which is normally
            // the id from the most recent detail event.
            NetworkFactory.SendOperationEvent(OperationEventCode.购买商品, Id, amount);
        }
        /// <summary>
        /// The add here and the remove in OnDisable name the same handler, so the two calls balance
        /// across enable and disable cycles.
        /// </summary>
        private void OnEnable()
        {
            //监听 详情的视图事件
            NetworkFactory.AddSubEventListener(SubEventCode.洪荒_商品详情, On详情);

        }

        private void OnDisable()
        {
            //移除监听 详情的视图事件
            NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_商品详情, On详情);
        }



        void On关闭按钮()
        {
            this._view.Hide();
        }
        void On详情(EventData response)
        {
            // Parameter keys are 3 for the name, 10 for the description, 8 for the price, 7 for
            // the quality and 0 for the id. The results of TryReadDic are ignored, so a missing
            // key still overwrites the property with whatever value is left in the out variable.
            GameUtils.TryReadDic(response.Parameters, 3, out string 物品名字);
            GameUtils.TryReadDic(response.Parameters, 10, out string Desc);
            GameUtils.TryReadDic(response.Parameters, 8, out int price);
            GameUtils.TryReadDic(response.Parameters, 7, out QualityTypeCode quality);
            GameUtils.TryReadDic(response.Parameters, 0, out int id);
            Id = id;
            名字 = 物品名字;
            描述 = Desc;
            价格 = price;
            颜色 = quality.ToQualityColor();
            // Clearing first drops the previous item's rows. If key 9 is absent, the list stays
            // empty instead of showing stale attributes.
            属性列表.Clear();
            if (GameUtils.TryReadDic(response.Parameters, 9, out System.Collections.IList attributeList))
            {
                // The foreach casts each entry of key 9 to Dictionary<byte, object>, and an entry
                // of another type throws InvalidCastException. Key 1 is the attribute name and key
                // 2 its value text, both read as strings.
                foreach (Dictionary<byte, object> attribute in attributeList)
                {
                    GameUtils.TryReadDic(attribute, 1, out string key);
                    GameUtils.TryReadDic(attribute, 2, out string value);

                    属性列表.Add(new 人物界面视图.GainItemViewModel()
                    {
                        Name = key,
                        GainValue = value
                    });

                }
            }

            // The view is shown last, so the page opens with every field and row already filled.
            _view.Show();
        }




        public Color 颜色
        {
            get
            {
                return _颜色;
            }

            set
            {
                // The name passed to SetProperty must match the property name, because bindings
                // listen for changes under that name. The same applies to every setter below.
                this.SetProperty(ref _颜色, value, "颜色");
            }
        }

        public string 描述
        {
            get
            {
                return _描述;
            }

            set
            {
                this.SetProperty(ref _描述, value, "描述");
            }
        }

        public string 名字
        {
            get
            {
                return _名字;
            }

            set
            {
                this.SetProperty(ref _名字, value, "名字");
            }
        }

        public int 等级
        {
            get
            {
                return _等级;
            }

            set
            {
                this.SetProperty(ref _等级, value, "等级");
            }
        }

        public int 价格
        {
            get
            {
                return _价格;
            }

            set
            {
                this.SetProperty(ref _价格, value, "价格");
            }
        }

        public ICommand 购买按钮1
        {
            get
            {
                return _购买按钮1;
            }

            set
            {
                this.SetProperty(ref _购买按钮1, value, "购买按钮1");
            }
        }

        public ICommand 购买按钮2
        {
            get
            {
                return _购买按钮2;
            }

            set
            {
                this.SetProperty(ref _购买按钮2, value, "购买按钮2");
            }
        }

        public ICommand 购买按钮3
        {
            get
            {
                return _购买按钮3;
            }

            set
            {
                this.SetProperty(ref _购买按钮3, value, "购买按钮3");
            }
        }

        public ICommand 购买按钮4
        {
            get
            {
                return _购买按钮4;
            }

            set
            {
                this.SetProperty(ref _购买按钮4, value, "购买按钮4");
            }
        }

        public ICommand 购买按钮5
        {
            get
            {
                return _购买按钮5;
            }

            set
            {
                this.SetProperty(ref _购买按钮5, value, "购买按钮5");
            }
        }

        public ICommand 购买按钮6
        {
            get
            {
                return _购买按钮6;
            }

            set
            {
                this.SetProperty(ref _购买按钮6, value, "购买按钮6");
            }
        }
    }
