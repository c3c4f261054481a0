using System;
using JalneZo;
using Xunit;

namespace JalneZo.Tests
{
    /// <summary>
    /// Mail: the queued item, not the function's live signal, says whether the mail is a
    /// condition mail or a connection-error mail.
    /// </summary>
    public class MailKindTests
    {
        /// <summary>
        /// A condition mail queued as the polling queues it (no Data set) keeps its own body when
        /// its signal has dropped before the mail task runs, with connection-error mail on.
        /// </summary>
        [Fact]
        public void ConditionMailKeepsItsBodyAfterTheSignalDrops()
        {
            var mail = new Common.FuncClass_Mail();
            mail.SMTPData.From = "io@example.com";
            mail.To = "a@example.com";
            mail.Contents.Body = "IN1 ON";
            mail.Contents.ConnectErrEna = true;
            mail.IO_ONOFFClass.MatchFlg = false;
            var item = new Common.QueueItemClass() { CtNo = 0, Func = mail, Time = new DateTime(2026, 1, 2, 3, 4, 5) };

            Assert.Equal("IN1 ON", Common.QueueClass.MailMake(mail, item).TextBody);
        }
    }
}
