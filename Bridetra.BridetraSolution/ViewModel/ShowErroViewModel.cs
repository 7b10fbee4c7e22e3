/*
 * Turns an ErrorStruct into an error report that the user can send as a Faq record. When
 * LoadedWindowCommand runs, it keeps the window from the command parameter in WindowCur and builds
 * FunctionName and Content from the window's ContentErrorStruc. ShowErroCommand asks FaqModel
 * whether a record for the same FunctionName already exists. If one does, it thanks the user and
 * closes; otherwise it inserts the record on a background thread and closes the window once the
 * outcome is shown. ShowErroCommand and HuyBoCommand both rely on the WindowCur set by the load
 * step.
 */
using Bridetra.BaseViewModel;
using Bridetra.DrareTia.DTO;
using Bridetra.DrareTia.Model;
using Bridetra.Resource;
using System.Windows.Input;
using System;
using Bridetra.Lib;
using System.Windows;
using System.Threading;

namespace Bridetra.BridetraSolution.ViewModel
{
    public class ShowErroViewModel : BaseViewModel.BaseViewModel
    {
        #region -- Declare variable --

        private Faq _ItemCurrent;
        private string _Title_Window;
        /// <summary>
        /// This is the window passed to LoadedWindowCommand. The save and cancel paths reach its
        /// grids and Close through it.
        /// </summary>
        private ShowErroWindow _WindowCur;

        private string _FunctionName;
        private string _Content;
        #endregion -- Declare variable --

        #region -- Declare Command --
        public ICommand LoadedWindowCommand { get; set; }
        public ICommand ShowErroCommand { get; set; }
        public ICommand HuyBoCommand { get; set; }
        #endregion

        #region -- Properties --
        public Faq ItemCurrent { get => _ItemCurrent; set { _ItemCurrent = value; OnPropertyChanged("ItemCurrent"); } }
        public ShowErroWindow WindowCur { get { return _WindowCur; } set { _WindowCur = value; OnPropertyChanged("WindowCur"); } }
        public string Title_Window { get => _Title_Window; set { _Title_Window = value; OnPropertyChanged("Title_Window"); } }

        public string FunctionName { get => _FunctionName; set { _FunctionName = value;OnPropertyChanged("FunctionName"); } }
        public string Content { get => _Content; set { _Content = value; OnPropertyChanged("Content"); } }

        #endregion

        #region --Funtions--
        /// <summary>
        /// Returns false when FaqModel counts one or more records for FunctionName, which means
        /// this class name was already reported. The caller then closes the window without
        /// inserting again; for example, a count of 2 shows the thank-you warning and returns
        /// false.
        /// </summary>
        private bool CheckSaveData()
        {
            if (FaqModel.Instance.GetCountExistsModel(FunctionName) > 0)
            {
                MessageBox.Show("Chúng tôi đã nhận được thông báo lỗi, xin cảm ơn!", BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new Faq from the current company, the current user, FunctionName and Content,
        /// then inserts it. It returns an empty string on success, a fixed message when InsertData
        /// fails, or the method label plus the exception text. Callers therefore treat any
        /// non-empty result as an error to display.
        /// </summary>
        private string SaveData()
        {
            try
            {
                Faq itemInsert = new Faq();

                itemInsert.IdKey_Company = PublicVariable.PubIdCompanyCurrent;
                itemInsert.IdKey_Parent = -1;

                itemInsert.FunctionName = FunctionName;
                itemInsert.Content = Content;
                itemInsert.IdKey_Type = 1;

                itemInsert.Picture = null;

                itemInsert.Note = "";

                itemInsert.CreatedBy = PublicVariable.PubIdUserCurrent;
                itemInsert.ModifiedBy = -1;


                if (!FaqModel.Instance.InsertData(itemInsert))
                {
                    return "Không thể gửi thông báo lỗi!";
                }

                return "";
            }
            catch (Exception ex)
            {
                return "string FAQ_SaveData()\n" + ex.ToString();
            }
        }

        /// <summary>
        /// Locks the input grids and shows the progress grid while SaveData runs on a thread. It
        /// then returns through the window's Dispatcher, because WPF controls belong to the UI
        /// thread. Whatever SaveData returns, the controls are restored and the window closes, with
        /// any non-empty result shown first.
        /// </summary>
        private void SaveDataByThread()
        {
            WindowCur.grdProBar.Visibility = Visibility.Visible;
            WindowCur.grdActionButton.IsEnabled = false;
            WindowCur.grdMainControls.IsEnabled = false;

            string strSave = "";
            // strSave is captured by both lambdas. It is written on the worker thread before
            // Dispatcher.Invoke and read inside the invoked delegate.
            Thread thread = new Thread(() =>
            {
                strSave = SaveData();

                WindowCur.Dispatcher.Invoke((Action)delegate ()
                {
                    if (!string.IsNullOrEmpty(strSave))
                    {
                        MessageBox.Show(strSave, BridetraLibrary.GetStringFromCurrentResource("MSG_Title_Notification"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    WindowCur.grdProBar.Visibility = Visibility.Hidden;
                    WindowCur.grdActionButton.IsEnabled = true;
                    WindowCur.grdMainControls.IsEnabled = true;

                    WindowCur.Close();
                });
            });
            // A background thread does not keep the process alive if the application exits during
            // the insert.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Always true, so ShowErroCommand is always enabled.
        /// </summary>
        private bool CheckValidateData()
        {

            return true;
        }

        #endregion


        #region --Constructor--
        public ShowErroViewModel()
        {
            LoadedWindowCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                // The as cast yields null if the parameter is not a ShowErroWindow.
                WindowCur = p as ShowErroWindow;

                Title_Window = "Chương trình gặp lỗi!";

                ErrorStruct errorStruct = WindowCur.ContentErrorStruc;

                FunctionName = errorStruct.ClassName;
                // For example, with company 7 and an error in class Foo, method Bar, Content holds
                // "IdKey Company: 7", "Class: Foo", "Method: Bar" and "Content:" on separate
                // lines, followed by the error text.
                Content = string.Format("IdKey Company: {0}\nClass: {1}\nMethod: {2}\nContent:\n{3}", 
                    PublicVariable.PubIdCompanyCurrent, errorStruct.ClassName, errorStruct.MethodName, errorStruct.ContentError);
            });

            ShowErroCommand = new RelayCommand<Window>((p) =>
            {
                return CheckValidateData();
            }, (p) =>
            {
                // A report that already exists closes the window at once. A new FunctionName goes
                // to the threaded insert, which closes the window itself when it is done.
                if (CheckSaveData())
                {
                    SaveDataByThread();
                }
                else
                {
                    WindowCur.Close();
                }

            });

            HuyBoCommand = new RelayCommand<Window>((p) =>
            {
                return true;
            }, (p) =>
            {
                WindowCur.Close();
            });
        }
        #endregion
    }
}
