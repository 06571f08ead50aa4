/*
 * Holds the signed-in user's nickname, coin and point amounts and profile image as strings,
 * raising change notifications through MvvmLight's ObservableObject so bound views refresh.
 */
using CefSharp;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using AldeNo;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using System.Windows;

namespace ElneRex.Models
{
    public class MyProfile : ObservableObject
    {
        private string _ProfileImage;
        private string _NPoint;
        private string _NickName;
        private string _NCoin;

        public MyProfile()
        {

        }

        public string NickName
        {
            get => _NickName;

            // Set stores the value and raises PropertyChanged only when it differs from the
            // current one; the lambda names the property without a string literal.
            set => Set(() => NickName, ref _NickName, value);
        }

        public string NCoin
        {
            get => _NCoin;

            set => Set(() => NCoin, ref _NCoin, value);
        }

        public string NPoint
        {
            get => _NPoint;

            set => Set(() => NPoint, ref _NPoint, value);
        }

        public string ProfileImage
        {
            get => _ProfileImage;

            set => Set(() => ProfileImage, ref _ProfileImage, value);
        }
    }
}
