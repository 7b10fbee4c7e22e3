using Bridetra.ZalneVia;
using Bridetra.ZalneVia.DTO;
using Bridetra.ZalneVia.Model;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Xunit;
using static Bridetra.Resource.PublicVariable;

namespace Bridetra.Tests.ZalneVia
{
    /// <summary>
    /// Rules of the ZalneVia jobs that run without a window or a server: which Ght_Menu entries the
    /// licence level limits (the panel and menu of MainCrmWindow, J1/J26), and the tour list built
    /// from its detail lines (TourWindow J20, EditTourWindow J21).
    /// </summary>
    [Collection("PubVersionCurrent")]
    public class ZalneViaRulesTests
    {
        private static Menu MenuRow(bool isStarter, bool isBasic, bool isProfessional, bool isAdvance)
        {
            DataTable table = new DataTable();
            table.Columns.Add("IdKey", typeof(int));
            foreach (string name in new[] { "Id", "Id_Parent_Menu", "Id_Parent_Panel", "Key_Command", "Title_Short" })
            {
                table.Columns.Add(name, typeof(string));
            }
            foreach (string name in new[] { "IsMenu", "IsPanel", "IsOpen", "IsItem", "IsItemReport", "IsStarter", "IsBasic", "IsProfessional", "IsAdvance", "IsDisabled" })
            {
                table.Columns.Add(name, typeof(bool));
            }
            table.Rows.Add(12, "12", "7", "3", "TourViewCommand", "DR_Tour", true, true, false, true, false, isStarter, isBasic, isProfessional, isAdvance, false);
            return new Menu(table.Rows[0]);
        }

        [Fact]
        public void Licence_level_limits_the_menu_entries_it_does_not_include()
        {
            BridetraEnumVersion saved = PubVersionCurrent;
            try
            {
                Menu starterItem = MenuRow(true, true, true, true);
                Menu basicItem = MenuRow(false, true, true, true);

                // An account with no days left runs as Starter: only Starter entries stay open.
                PubVersionCurrent = BridetraEnumVersion.Starter;
                Assert.False(ZalneViaLib.CheckLimitedFunction(starterItem));
                Assert.True(ZalneViaLib.CheckLimitedFunction(basicItem));

                PubVersionCurrent = BridetraEnumVersion.Basic;
                Assert.False(ZalneViaLib.CheckLimitedFunction(basicItem));
                Assert.True(ZalneViaLib.CheckLimitedFunction(MenuRow(true, false, true, true)));

                // The paid levels MainCrm sets (Standar, Pro Max = Diamond) limit nothing.
                PubVersionCurrent = BridetraEnumVersion.Standar;
                Assert.False(ZalneViaLib.CheckLimitedFunction(MenuRow(false, false, false, false)));
                PubVersionCurrent = BridetraEnumVersion.Diamond;
                Assert.False(ZalneViaLib.CheckLimitedFunction(MenuRow(false, false, false, false)));
            }
            finally
            {
                PubVersionCurrent = saved;
            }
        }

        private static TourCt Line(string code, string id, decimal thanhTien, decimal datCoc, decimal tienVat, DateTime ngayOut)
        {
            return new TourCt
            {
                Code_Doan = code, Id = id, Ten_Code = "Đoàn " + code, Ong_Ba = "", Dia_Chi = "", Tel = "",
                Id_Dtuong = "KH1", Ten_Dtuong = "Khách 1", Ma_Dtuong = "", Id_Nvien_Dhanh = "NV1", Ten_Nvien_Dhanh = "Nhân viên 1",
                Ghi_Chu = "", Id_Loai1 = "", Id_Loai2 = "", Id_Loai3 = "",
                Thanh_Tien = thanhTien, Dat_Coc = datCoc, Tien_Vat = tienVat, Tong_Tien = thanhTien + tienVat,
                Ngay_In = ngayOut, Ngay_Out = ngayOut, Ngay_Thien = ngayOut, IsActive = true
            };
        }

        [Fact]
        public void Tour_list_sums_the_lines_of_each_group_code_newest_first()
        {
            ObservableCollection<TourCt> lines = new ObservableCollection<TourCt>
            {
                Line("D01", "a1", 1000000m, 200000m, 80000m, new DateTime(2025, 3, 1)),
                Line("D01", "a2", 500000m, 0m, 40000m, new DateTime(2025, 3, 1)),
                Line("D02", "b1", 700000m, 100000m, 0m, new DateTime(2025, 4, 1)),
            };

            var tours = TourModel.Instance.GetListModel_ByListTourCt(lines);

            Assert.Equal(new[] { "D02", "D01" }, tours.Select(t => t.Code_Doan).ToArray());
            var d01 = tours.Single(t => t.Code_Doan == "D01");
            Assert.Equal(1500000m, d01.Thanh_Tien);
            Assert.Equal(200000m, d01.Dat_Coc);
            Assert.Equal(120000m, d01.Tien_Vat);
            Assert.Equal(1620000m, d01.Tong_Tien);
            // Collaborator and expense amounts are not kept on the lines.
            Assert.Equal(0m, d01.Tien_Ctv);
            Assert.Equal(0m, d01.Tien_Cphi);
        }

        [Fact]
        public void Editing_a_tour_works_on_copies_of_its_lines()
        {
            ObservableCollection<TourCt> lines = new ObservableCollection<TourCt>
            {
                Line("D01", "a1", 1000000m, 0m, 0m, new DateTime(2025, 3, 1)),
            };

            ObservableCollection<TourCt> copy = TourModel.Instance.GetNewListTourCt_FromList(lines);
            copy[0].Thanh_Tien = 1m;

            // Same line (Id kept, so the save updates it), but the browser's line is untouched
            // until the save succeeds.
            Assert.Equal("a1", copy[0].Id);
            Assert.Equal(1000000m, lines[0].Thanh_Tien);
        }
    }
}
