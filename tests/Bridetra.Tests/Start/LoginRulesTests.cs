using Bridetra.DrareTia.DTO;
using Bridetra.Login.ViewModel;
using System.Collections.Generic;
using Xunit;

namespace Bridetra.Tests.Start
{
    /// <summary>
    /// The rules of the start that run before any window or query: the log-in and new-account
    /// input checks, and the default product of the product choice.
    /// </summary>
    public class LoginRulesTests
    {
        [Fact]
        public void Login_accepts_a_filled_name_and_password()
        {
            // An empty string means the input passed every check.
            Assert.Equal("", LoginViewModel.CheckDataLogin("admin", "secret"));
        }

        /// <summary>
        /// A null name gets the same message as an empty one.
        /// </summary>
        [Theory]
        [InlineData("", "secret", "Không được để trống tên đăng nhập!")]
        [InlineData(null, "secret", "Không được để trống tên đăng nhập!")]
        [InlineData("admin", "", "Không được để trống mật khẩu!")]
        public void Login_refuses_an_empty_name_or_password_before_any_query(string ten, string matKhau, string message)
        {
            // The messages are compared exactly, so changing their wording breaks these cases.
            Assert.Equal(message, LoginViewModel.CheckDataLogin(ten, matKhau));
        }

        [Fact]
        public void Create_account_accepts_complete_input_without_email()
        {
            // An empty email is accepted. Only a non-empty email is checked for its format.
            Assert.Equal("", LoginViewModel.CheckDataCreateAccount("Nguyễn Văn A", "nva", "123456", "123456", ""));
        }

        /// <summary>
        /// Each case has one faulty field and the rest valid, so the message names that one fault.
        /// </summary>
        [Theory]
        [InlineData("", "nva", "1", "1", "", "Không được để trống tên hiển thị!")]
        [InlineData("A", "nv a", "1", "1", "", "Tên đăng nhập không được chứa dấu cách!")]
        [InlineData("A", "nva", "1", "2", "", "Nhập lại mật khẩu không đúng!")]
        [InlineData("A", "nva", "1", "1", "not-an-email", "Email liên lạc không đúng định dạng!")]
        public void Create_account_refuses_bad_input(string tenHienThi, string ten, string matKhau, string nhapLai, string email, string message)
        {
            Assert.Equal(message, LoginViewModel.CheckDataCreateAccount(tenHienThi, ten, matKhau, nhapLai, email));
        }

        [Fact]
        public void Product_choice_marks_only_the_chosen_product_as_default()
        {
            List<SanPham> list = new List<SanPham>
            {
                new SanPham { Id = "1", IsDefault = true },
                new SanPham { Id = "2" }
            };

            // The default moves from "1" to "2", and the returned item is the list's own object,
            // not a copy.
            SanPham itemDefault = SelectProductsViewModel.SetDefaultSanPham(list, "2");

            Assert.Same(list[1], itemDefault);
            Assert.False(list[0].IsDefault);
            Assert.True(list[1].IsDefault);
        }

        [Fact]
        public void Product_choice_has_no_default_when_the_default_is_cleared()
        {
            List<SanPham> list = new List<SanPham> { new SanPham { Id = "1", IsDefault = true } };

            // An empty id returns null and clears the default from every item.
            Assert.Null(SelectProductsViewModel.SetDefaultSanPham(list, ""));
            Assert.False(list[0].IsDefault);
        }
    }
}
