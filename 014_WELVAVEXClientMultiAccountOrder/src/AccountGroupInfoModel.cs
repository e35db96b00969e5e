/*
 * Bindable model of one account group, filled from a UnitGroupSetModel by either the constructor
 * or Copy, which set the same fields. Copy reuses the existing detail list after clearing it
 * instead of replacing it. The remark_info text is parsed into the public index field. Property
 * setters skip SetProperty when the value is unchanged, and ToString returns the group name for
 * display.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public class AccountGroupInfoModel : BindableBase
    {
        /// <summary>
        /// Parsed from remark_info; int.TryParse leaves it 0 when the text is null or not an
        /// integer.
        /// </summary>
        public int index;

        public AccountGroupInfoModel()
        {
            DetailInfoDatas = new List<UnitGroupDetailModel>();
        }

        /// <summary>
        /// Details are copied into a new list, so the lists are separate but their elements are the
        /// same objects as in item.
        /// </summary>
        public AccountGroupInfoModel(UnitGroupSetModel item)
        {
            DetailInfoDatas = new List<UnitGroupDetailModel>();
            this.GroupID = item.group_no;
            AccountGroupName = item.GroupName;
            OperatorID = item.OperatorID;
            int.TryParse(item.remark_info, out index);
            if (item.DetailInfoDatas != null)
            {
                foreach (var dtm in item.DetailInfoDatas)
                {
                    DetailInfoDatas.Add(dtm);
                }
            }
        }
        /// <summary>
        /// Clearing and refilling the list keeps the same reference, so holders of DetailInfoDatas
        /// see the new contents, but no change notification is raised for that property.
        /// </summary>
        public void Copy(UnitGroupSetModel item)
        {
            if (DetailInfoDatas == null)
            {
                DetailInfoDatas = new List<UnitGroupDetailModel>();
            }
            else
            {
                DetailInfoDatas.Clear();
            }
            this.GroupID = item.group_no;
            AccountGroupName = item.GroupName;
            OperatorID = item.OperatorID;
            // index is written directly and raises no notification.
            int.TryParse(item.remark_info, out index);
            if (item.DetailInfoDatas != null)
            {
                foreach (var dtm in item.DetailInfoDatas)
                {
                    DetailInfoDatas.Add(dtm);
                }
            }
        }

        private int _OperatorID;
        public int OperatorID
        {
            get
            {
                return _OperatorID;
            }
            set
            {
                if (_OperatorID != value)
                {
                    SetProperty(ref _OperatorID, value);
                }
            }
        }

        private string _accountgroupname;
        public string AccountGroupName
        {
            get
            {
                return _accountgroupname;
            }
            set
            {
                if (_accountgroupname != value)
                {
                    SetProperty(ref _accountgroupname, value);
                }
            }
        }

        /// <summary>
        /// Neither the constructor nor Copy sets this value.
        /// </summary>
        private string _productname;

        public string Productname
        {
            get { return this._productname; }
            set
            {
                if ((this._productname != value))
                {
                    SetProperty(ref _productname, value);
                }
            }
        }

        private int _GroupID;
        public int GroupID
        {
            get
            {
                return _GroupID;
            }
            set
            {
                if (_GroupID != value)
                {
                    SetProperty(ref _GroupID, value);
                }
            }
        }

        private List<UnitGroupDetailModel> _DetailInfoDatas;
        /// <summary>
        /// The setter compares references only, so changes inside the list raise nothing.
        /// </summary>
        public List<UnitGroupDetailModel> DetailInfoDatas
        {
            get
            {
                return _DetailInfoDatas;
            }
            set
            {
                if ((_DetailInfoDatas != value))
                {
                    SetProperty(ref _DetailInfoDatas, value);
                }
            }
        }

        public override string ToString()
        {
            return AccountGroupName;
        }
    }
}
