using Xunit;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.Tests.Resource
{
    /// <summary>
    /// The callers open windows, merges and lookups with one spelling and the receiving code tests
    /// another; the two must be the same value or the receiving branch never runs.
    /// </summary>
    public class PublicVariableEnumTests
    {
        [Fact]
        public void ListNameSpellingsMeetAtBothEnds()
        {
            // MainCrmViewModel menu commands -> BrowserListWindow / EditorListWindow / Layout
            Assert.Equal(BridetraEnumListName.TienTe, BridetraEnumListName.bienDong);
            Assert.Equal(BridetraEnumListName.DoiTac, BridetraEnumListName.khachHang);
            Assert.Equal(BridetraEnumListName.QuanLyCongTy, BridetraEnumListName.danhSachCongTy);
            // list view models -> MergerListModel
            Assert.Equal(BridetraEnumListName.NguonKhach, BridetraEnumListName.StaffList);
            Assert.Equal(BridetraEnumListName.XeGiaoHang, BridetraEnumListName.DAU_XE);
            Assert.Equal(BridetraEnumListName.CongViec, BridetraEnumListName.DAU_VIEC);
            // view-model combo names -> Layout combo names
            Assert.Equal(BridetraEnumListName.Role, BridetraEnumListName.RoleList);
            Assert.Equal(BridetraEnumListName.QuanLyNguoiDung, BridetraEnumListName.AccountList);
            Assert.Equal(BridetraEnumListName.DauViec_Loai, BridetraEnumListName.LOAI_DVIEC);
            // the account part of a list is shown only for its own names, which no menu opens
            Assert.NotEqual(BridetraEnumListName.DoiTuong, BridetraEnumListName.KHACH_HANG);
        }

        [Fact]
        public void LookupsMenusAndEditorsMatchTheirReceivers()
        {
            // BridetraControlsLib opens every lookup with "window"; the VMs test their own spelling.
            Assert.Equal(BridetraEnumBrowserListType.SelectValueBrowserList, BridetraEnumBrowserListType.window);
            Assert.Equal(BridetraEnumBrowserListType.DataApp, BridetraEnumBrowserListType.General);
            Assert.Equal(BridetraEnumBrowserListType.SelectItem, BridetraEnumBrowserListType.ChangeCompany);
            Assert.NotEqual(BridetraEnumBrowserListType.General, BridetraEnumBrowserListType.window);
            // TourViewModel passes Add/Edit, TourCtViewModel tests newMode/editMode.
            Assert.Equal(BridetraEnumDataAction.newMode, BridetraEnumDataAction.Add);
            Assert.NotEqual(BridetraEnumDataAction.editMode, BridetraEnumDataAction.Add);
            // DrareTiaLib and ZalneViaLib check the same licence tier under two spellings.
            Assert.Equal(BridetraEnumVersion.Starter, BridetraEnumVersion.BridetraStarter);
            Assert.Equal("Starter", BridetraEnumVersion.Starter.ToString());
            // Settings screens compare ToString() with the stored ObjType text.
            Assert.Equal("Combobox", BridetraEnumControlType.Combobox.ToString());
            Assert.Equal("ComboBox", BridetraEnumControlType.ComboBox.ToString());
        }
    }
}
