using System.Windows;
using System.Windows.Controls;
using DAL;
using System.Data.OleDb;
using System.Printing;
using DataTypes;
using Newtonsoft.Json;
using System.Data.SQLite;
using MVVM.View;
using MVVM;
using MVVM.Helpers;
using SATODLL;
using static MVVM.UC.UCToolBarPrinter_Backup;
using MVVM.Interfaces;
using MVVM.Domain;
using MVVM.Database;

namespace MVVM.Print
{
    internal partial class PATRaport2 : PrintMain, IPrintRaport
    {
       
    }
}
