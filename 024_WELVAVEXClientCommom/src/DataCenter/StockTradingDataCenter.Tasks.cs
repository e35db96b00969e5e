using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The securities desk's task reminders (OptTaskInfoModel, kept by RowId) and commands
    /// (StockCommandInfoModel, kept by Command_id), kept and announced as the positions are:
    /// a query's load (OnOptTaskInfosRecevied / OnStockCommandInfoRecevied) and single changes
    /// (OnOptOptTaskInfoUpdate / OnStockCommandInfoUpdate).
    /// </summary>
    public partial class StockTradingDataCenter
    {
        private readonly Dictionary<ulong, OptTaskInfoModel> optTasks = new Dictionary<ulong, OptTaskInfoModel>();
        private readonly Dictionary<ulong, StockCommandInfoModel> commands = new Dictionary<ulong, StockCommandInfoModel>();

        /// <summary>A query's task reminders arrived.</summary>
        public event Action<List<OptTaskInfoModel>> OnOptTaskInfosRecevied;

        /// <summary>One task reminder changed.</summary>
        public event Action<OptTaskInfoModel> OnOptOptTaskInfoUpdate;

        /// <summary>One to-do task changed.</summary>
        public event Action<OptTaskInfoModel> OnOptToDoInfoUpdate;

        /// <summary>A query's commands arrived.</summary>
        public event Action<List<StockCommandInfoModel>> OnStockCommandInfoRecevied;

        /// <summary>One command changed.</summary>
        public event Action<StockCommandInfoModel> OnStockCommandInfoUpdate;

        /// <summary>Reads the task reminders from the server, for QueryOptTaskInfo.</summary>
        public Func<List<OptTaskInfoModel>> OptTaskLoader { get; set; }

        /// <summary>The kept task reminders.</summary>
        public List<OptTaskInfoModel> GetOptTaskInfo()
        {
            lock (optTasks)
            {
                return optTasks.Values.ToList();
            }
        }

        /// <summary>Loads the task reminders through OptTaskLoader and hands them on as received.</summary>
        public void QueryOptTaskInfo()
        {
            Func<List<OptTaskInfoModel>> loader = OptTaskLoader;
            if (loader != null)
            {
                ReceiveOptTaskInfos(loader());
            }
        }

        public void ReceiveOptTaskInfos(List<OptTaskInfoModel> received)
        {
            received = received ?? new List<OptTaskInfoModel>();
            lock (optTasks)
            {
                foreach (OptTaskInfoModel t in received)
                {
                    optTasks[t.RowId] = t;
                }
            }
            OnOptTaskInfosRecevied?.Invoke(received);
        }

        /// <summary>A changed task reminder: kept in place of the one with its RowId (a deleted one dropped); OnOptOptTaskInfoUpdate.</summary>
        public void UpdateOptTaskInfo(OptTaskInfoModel task)
        {
            if (task == null)
            {
                return;
            }
            lock (optTasks)
            {
                if (task.IsDelete)
                {
                    optTasks.Remove(task.RowId);
                }
                else
                {
                    optTasks[task.RowId] = task;
                }
            }
            OnOptOptTaskInfoUpdate?.Invoke(task);
        }

        /// <summary>The kept commands.</summary>
        public List<StockCommandInfoModel> GetCommandInfo()
        {
            lock (commands)
            {
                return commands.Values.ToList();
            }
        }

        public void ReceiveStockCommandInfos(List<StockCommandInfoModel> received)
        {
            received = received ?? new List<StockCommandInfoModel>();
            lock (commands)
            {
                foreach (StockCommandInfoModel c in received)
                {
                    commands[c.Command_id] = c;
                }
            }
            OnStockCommandInfoRecevied?.Invoke(received);
        }

        /// <summary>A changed command: kept in place of the one with its Command_id; OnStockCommandInfoUpdate.</summary>
        public void UpdateStockCommandInfo(StockCommandInfoModel command)
        {
            if (command == null)
            {
                return;
            }
            lock (commands)
            {
                commands[command.Command_id] = command;
            }
            OnStockCommandInfoUpdate?.Invoke(command);
        }
    }
}
