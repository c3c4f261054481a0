using System;

namespace JalneZo
{
    public partial class Common
    {
        public partial class FuncClass_Calender
        {
            /// <summary>
            /// 今の時刻(分単位)が設定に合うか: 日付(EveryYear: 毎年の同じ月日, EveryMonth: 毎月の同じ日,
            /// EveryHour: 毎時のMin分)、曜日、第n週の曜日
            /// </summary>
            public bool CalenderUpdate()
            {
                return CalendarData.IsDue(DateTime.Now);
            }
        }

        public partial class CalendarDataClass
        {
            public bool IsDue(DateTime now)
            {
                if (now.Minute != Min)
                {
                    return false;
                }
                bool hourOk = EveryHour || now.Hour == Hour;
                switch (CalendarType)
                {
                    case CalendarTypeEnum.Date:
                        if (EveryYear)
                        {
                            return hourOk && now.Month == SelectDate.Month && now.Day == SelectDate.Day;
                        }
                        if (EveryMonth)
                        {
                            return hourOk && now.Day == SelectDate.Day;
                        }
                        if (EveryHour)
                        {
                            return true;
                        }
                        return now.Date == SelectDate.Date && now.Hour == Hour;
                    case CalendarTypeEnum.DayOfWeek:
                        return hourOk && DayOfWeek_List[(int)now.DayOfWeek].CheckStatus;
                    case CalendarTypeEnum.PointWeek:
                        return hourOk && (int)now.DayOfWeek == PointWeek && IsPointWeek();
                }
                return false;
            }

            /// <summary>
            /// 今日が第PointWeekNum週か
            /// </summary>
            private bool IsPointWeek()
            {
                return CommonData.WeekMath() == PointWeekNum;
            }
        }
    }
}
