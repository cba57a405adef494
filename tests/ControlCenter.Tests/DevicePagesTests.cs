using System;
using System.Collections.Generic;
using System.Windows;
using Xunit;

namespace ControlCenter.Tests
{
    // The device window's processes, files and panel screen pages. The session (DeviceModel) cannot be
    // built here (its record holds WPF brushes), so its process list and remote folder are driven with
    // the send the session hands them; each reply goes through the serializer as it comes from the device.
    public class DevicePagesTests
    {
        private readonly List<KeyValuePair<MessageType, object>> sent = new List<KeyValuePair<MessageType, object>>();

        private void Send(MessageType kind, object payload) => sent.Add(new KeyValuePair<MessageType, object>(kind, payload));

        private static T FromDevice<T>(T reply) => Serializer.Deserialize<T>(Serializer.Serialize(reply, false));

        [Fact]
        public void AProcessListReplyIsShownAsRowsAndARowsKillIsSentForItsProcess()
        {
            var list = new DeviceProcessList(Send);
            int updates = 0;
            list.Updated += (sender, e) => updates++;

            list.Apply(FromDevice(new ProcessListReply
            {
                Processes = new List<ProcessRecord> { new ProcessRecord { Name = "logger", CpuUsage = 13, MemoryUsage = 5000, ProcessId = 42 } },
            }), null);
            ProcessInfo row = Assert.Single(list.Processes);
            list.Kill(row.ID);

            Assert.Equal(1, updates);
            Assert.Equal("logger", row.Name);
            Assert.Equal("13", row.FormattedCPU);
            Assert.Equal("4", row.FormattedMemory);
            Assert.Equal(MessageType.KillProcessRequest, sent[0].Key);
            Assert.Equal(42u, ((KillProcessRequest)sent[0].Value).ProcessId);
            Assert.Equal(MessageType.ProcessListRequest, sent[1].Key);
        }

        [Fact]
        public void ADeviceFolderListingBecomesThePanesEntriesAndRenameAndUpNameTheDevicePaths()
        {
            var folder = new RemoteFileBrowser(Send);
            ListChangeAction? told = null;
            folder.ListChangedHandler = (action, data) => told = action;

            folder.ApplyListing(FromDevice(new FolderListReply
            {
                Path = "/data",
                Items = new List<FileRecord>
                {
                    new FileRecord { Name = "logs", IsDirectory = true },
                    new FileRecord { Name = "a.txt", Size = 10, LastWriteTime = new DateTime(2024, 5, 6) },
                },
            }));
            folder.SelectedFile = folder.FolderItems[1];
            folder.RenameCommand.Execute("b.txt");
            folder.NavigateUp();

            Assert.Equal(ListChangeAction.ContentChanged, told);
            Assert.Equal("/data", folder.FullPath);
            Assert.Equal("[logs]", folder.FolderItems[0].DisplayName);
            Assert.Equal(10, folder.FolderItems[1].GetSize());
            var rename = (RenameFileRequest)sent[0].Value;
            Assert.Equal(MessageType.RenameFileRequest, sent[0].Key);
            Assert.Equal("/data/a.txt", rename.Path);
            Assert.Equal("b.txt", rename.NewName);
            Assert.Equal(MessageType.FolderListRequest, sent[1].Key);
            Assert.Equal("/", ((FilePathRequest)sent[1].Value).Path);
        }

        [Fact]
        public void TheScreenPagesMouseIsScaledToThePanelsResolutionPerAxisAndKeptOnTheScreen()
        {
            var resolution = new PhmiScreenViewModel.ScreenResolutionItem(800, 600);

            Point inside = resolution.ToScreen(new Point(200, 100), 400, 200);
            Point beyond = resolution.ToScreen(new Point(500, -5), 400, 200);

            Assert.Equal(new Point(400, 300), inside);
            Assert.Equal(new Point(799, 0), beyond);
        }
    }
}
