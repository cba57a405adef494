using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Firewall
{
    /// <summary>
    /// Interaction logic for ClientLogForm.xaml
    /// </summary>
    internal sealed partial class ConnectionLogWindow : ViewBase
    {
        public ConnectionLogWindow()
        {
            InitializeComponent();

            this.StartDatePicker.SelectedDate = DateTime.Today;
            this.EndDatePicker.SelectedDate = DateTime.Now;

            var pullDeviceView = System.Windows.Data.CollectionViewSource.GetDefaultView(this.ConnectionGrid.ItemsSource);
            if (pullDeviceView != null)
            {
                if (pullDeviceView.CanSort)
                {
                    pullDeviceView.SortDescriptions.Clear();
                    pullDeviceView.SortDescriptions.Add(new System.ComponentModel.SortDescription("ConnectionTime", System.ComponentModel.ListSortDirection.Descending));
                }
            }
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dtFrom = this.StartDatePicker.SelectedDate, dtTo = this.EndDatePicker.SelectedDate;
            DateTime realDtFrom, realDtTo;

            realDtFrom = dtFrom.GetValueOrDefault(DateTime.Today);
            realDtTo = dtTo.GetValueOrDefault(DateTime.Today);

            realDtTo = realDtTo.AddDays(1).AddSeconds(-1);

            MainApplication.Manager.RefreshClientLogList(0, this.UserFilterBox.Text, 0, this.DeviceFilterBox.Text, realDtFrom, realDtTo);
        }

        private void btn_Export_Click(object sender, RoutedEventArgs e)
        {
            if (((System.Collections.ObjectModel.ObservableCollection<ConnectionRecord>)this.ConnectionGrid.ItemsSource).Count == 0)
            {
                MainApplication.MainWindow.TopHintText("当前日志列表为空。", MessageBoxImage.Hand);
                return;
            }

            string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            string domain = MainApplication.Manager.Domain.Replace("http://", string.Empty);

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.FileName = DateTimeOffset.Now.ToString("yyyyMMdd") + "远程排障操作日志(" + domain.Replace("http://", string.Empty) + ")";

            dlg.DefaultExt = ".csv";
            dlg.Filter = "Comma separated values (*.csv)|*.csv";

            if (dlg.ShowDialog() == true)
            {
                var logList = ((System.Collections.ObjectModel.ObservableCollection<ConnectionRecord>)this.ConnectionGrid.ItemsSource).ToList();
                logList.Sort((aa, bb) => { return aa.ConnectionTime.CompareTo(bb.ConnectionTime);  }); //按时间从先到后排。

                //删除之前存在的导出数据文件
                try { System.IO.File.Delete(dlg.FileName); }
                catch { }

                try
                {
                    using (System.IO.StreamWriter outputFile = System.IO.File.AppendText(dlg.FileName))
                    {
                        string log = "操作人员" + listSeparator + "远程主管IP" + listSeparator + "受控设备名称" + listSeparator + "远程支援会话发起时间"
                            + listSeparator + "远程支援会话挂断时间" + listSeparator + "客户端连接会话时长(小时)数";

                        outputFile.WriteLine(log);
                        outputFile.WriteLine(string.Empty);

                        //输出流水记录
                        foreach (var item in logList)
                        {
                            log = item.UserName + listSeparator + item.SupervisorPublicIP
                                + listSeparator + item.DeviceName + listSeparator + item.ConnectionTime.ToString("yyyy/MM/dd HH:mm:ss")
                                + listSeparator + item.DisconnectionTime.ToString("yyyy/MM/dd HH:mm:ss") + listSeparator + item.ConnectionSpanTotalHours + listSeparator
                                + item.ConnectionSpan.Minutes + listSeparator + item.ConnectionSpan.Seconds;    

                            outputFile.WriteLine(log);
                        }

                        outputFile.Close();
                    }
                }
                catch(Exception ex)
                {
                    Logger.Info("客户端日志导出异常：" + ex.Message);
                    MainApplication.MainWindow.TopHintText("日志导出到指定路径操作，异常失败。", MessageBoxImage.Hand);
                }
            }
        }

        private void btn_ReadComment_Click(object sender, RoutedEventArgs e)
        {
            ConnectionRecord log = this.ConnectionGrid.SelectedItem as ConnectionRecord;

            if (log == null) return;

            if (string.IsNullOrWhiteSpace(log.Comment))
            {
                MainApplication.Manager.AddCommentForLogItem(log.ConnectionID);
            }
            else
            {
                MainApplication.Manager.DisplayLogCommentText(log.Comment);
            }
        }

        private void DataGridRow_MouseDoubleClick(object sender, EventArgs e)
        {
            OperateSelectedLog();
        }

        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            OperateSelectedLog();
        }

        private void OperateSelectedLog()
        {
            if (this.ConnectionGrid.SelectedItems.Count != 1) return;

            ConnectionRecord log = this.ConnectionGrid.SelectedItem as ConnectionRecord;

            //创建服务端可执行的请求
            ConnectionEditor device = MainApplication.MainWindow.ConfigurationManager.NewConnection();
            device.BeginEdit();
            device.ConnectionID = log.ConnectionID;

            ConnectionRecord clientLog = new ConnectionRecord()
            {
                ConnectionID = log.ConnectionID
                            ,
                            UserName = log.UserName
                            ,
                            UserID = log.UserID
                            ,
                            DeviceName = log.DeviceName
                            ,
                            DeviceID = log.DeviceID
                            ,
                            ConnectionTime = log.ConnectionTime
                            ,
                            DisconnectionTime = log.DisconnectionTime
                            ,
                            HasComment = log.HasComment
                            ,
                            Comment = log.Comment
                            ,
                            SupervisorPublicIP = log.SupervisorPublicIP
            };

            device.CurrentConnectionList.Add(clientLog);

            MainApplication.MainWindow.SetBusinessCarrierPostCondition(true);

            MainApplication.MainWindow.SettingBusinessCarrier(PanelKind.DeviceGroup.ConnectionDetail);

            device.EndEdit();
        }
    }
}
