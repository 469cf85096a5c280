// Stand-in for the alarm system's interface library: the alarm group that
// ScrollbarListBoxControl lists, and what an operator did with it.
using System;

namespace IAlarm
{
    public enum AlarmOperate
    {
        ALARM_OPERATE_NONE,
        ALARM_OPERATE_CONFIRM_FIRE,
        ALARM_OPERATE_CONFIRM_NO_FIRE,
        ALARM_OPERATE_UNCONFIRM_FIRE,
        ALARM_OPERATE_OTHERS
    }

    public class EventArgsAlarmGroupInfo : EventArgs
    {
        public int GroupID { get; private set; }
        public AlarmOperate AlarmOperate { get; private set; }

        public EventArgsAlarmGroupInfo(int groupID, AlarmOperate alarmOperate)
        {
            GroupID = groupID;
            AlarmOperate = alarmOperate;
        }

        public override string ToString()
        {
            return "报警组 " + GroupID;
        }
    }
}
