// Stand-in for the transit-card terminal's SDK (Shanghai.Infomation.CityCard), a device on a
// serial port. The terminal sits on the port and baud named by CITYCARD_PORT and CITYCARD_BAUD;
// CITYCARD_CARD names the card held to it as "faceNumber:balance" (balance in fen), empty for
// none. Charges lower that card's balance for the life of the process.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Shanghai.Infomation.CityCard
{
    public delegate void ReceiveRecordHandler(ReceiveData data);

    public interface ICityCardDevice
    {
        event ReceiveRecordHandler ReceiveRecord;
        void Init(int port, int baudRate, HuaTengCmdDeal cmdDeal);
        void Close();
        void RequestFee(int fee, int port, int baudRate);
    }

    public class HuaTengCmdDeal
    {
        public HuaTengCmdDeal(string parkUserCode, string serviceCompanyCode, string deviceNo)
        {
            DeviceNo = deviceNo;
        }

        public string DeviceNo { get; }
    }

    public class JTKRecord
    {
        public string CardFaceNum { get; set; }
        public string DeviceNo { get; set; }
        public int Fee { get; set; }
        public int Balance { get; set; }
    }

    public class ReceiveData
    {
        public string ReCode { get; set; }
        public string Message { get; set; }
        public JTKRecord Record { get; set; }
    }

    public class ShangHaiCardDevice : ICityCardDevice
    {
        private static readonly Dictionary<string, int> balances = new Dictionary<string, int>();
        private HuaTengCmdDeal cmdDeal;

        public event ReceiveRecordHandler ReceiveRecord;

        public void Init(int port, int baudRate, HuaTengCmdDeal cmdDeal)
        {
            this.cmdDeal = cmdDeal;
        }

        public void Close()
        {
        }

        public void RequestFee(int fee, int port, int baudRate)
        {
            ThreadPool.QueueUserWorkItem(state => ReceiveRecord?.Invoke(Charge(fee, port, baudRate)));
        }

        private ReceiveData Charge(int fee, int port, int baudRate)
        {
            if (Environment.GetEnvironmentVariable("CITYCARD_PORT") != port.ToString()
                || Environment.GetEnvironmentVariable("CITYCARD_BAUD") != baudRate.ToString())
            {
                return new ReceiveData { ReCode = "FF", Message = $"COM{port} ({baudRate}) 无应答" };
            }
            string[] card = (Environment.GetEnvironmentVariable("CITYCARD_CARD") ?? "").Split(':');
            if (card.Length != 2)
            {
                return new ReceiveData { ReCode = "01", Message = "未检测到卡" };
            }
            lock (balances)
            {
                int balance;
                if (!balances.TryGetValue(card[0], out balance))
                {
                    balance = int.Parse(card[1]);
                }
                if (balance < fee)
                {
                    return new ReceiveData { ReCode = "02", Message = "余额不足" };
                }
                balances[card[0]] = balance - fee;
                return new ReceiveData
                {
                    ReCode = "00",
                    Message = "交易成功",
                    Record = new JTKRecord { CardFaceNum = card[0], DeviceNo = cmdDeal?.DeviceNo, Fee = fee, Balance = balance - fee }
                };
            }
        }
    }
}
