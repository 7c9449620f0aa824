/*
 * Tests a document's custom groups and custom events: adding, listing, updating, reading and
 * deleting them. It also checks the rules that refuse deleting default items, adding past the
 * group limit, reading an unknown event and adding a bad event. List hands its results back
 * through ref arrays, so each call replaces the caller's arrays with the current ids.
 */
using System;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class CustomEventTests
    {
        [Fact]
        public void GroupsAndEventsAddGetUpdateDeleteList()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);
            // Empty arrays to start with; List replaces them with the current ids through ref.
            int[] groups = new int[0], loans = new int[0], payments = new int[0];

            doc.CustomGroups.List(ref groups);
            // A new document holds the six default groups, ids 1 to 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, groups);

            doc.CustomGroups.Add(out int groupId, "Support", TVConstants.TVCustomGroupType.LoanPayment, true);
            doc.CustomEvents.Add("Support Due", TVConstants.TVCustomEventBaseType.Loan, true, groupId, out int loanId);
            doc.CustomEvents.Add("Support Paid", TVConstants.TVCustomEventBaseType.Payment, false, groupId, out int paymentId);
            // List splits a group's events by base type: loans in the first array, payments in the
            // second.
            doc.CustomEvents.List(groupId, ref loans, ref payments);
            Assert.Equal(new[] { loanId }, loans);
            Assert.Equal(new[] { paymentId }, payments);

            // Update rewrites name, base type, flag and group together, and Get returns all four.
            doc.CustomEvents.Update(loanId, "Support Owed", TVConstants.TVCustomEventBaseType.Loan, true, groupId);
            doc.CustomEvents.Get(loanId, out string name, out var baseType, out bool showName, out int eventGroup);
            Assert.Equal(("Support Owed", TVConstants.TVCustomEventBaseType.Loan, true, groupId), (name, baseType, showName, eventGroup));

            doc.CustomEvents.Delete(paymentId);
            doc.CustomEvents.List(groupId, ref loans, ref payments);
            Assert.Empty(payments);
            // Five more loans make six loans in the group.
            for (int i = 2; i <= 6; i++)
            {
                doc.CustomEvents.Add("Support Due " + i, TVConstants.TVCustomEventBaseType.Loan, true, groupId, out _);
            }
            doc.CustomEvents.List(groupId, ref loans, ref payments);
            Assert.Equal(6, loans.Length);
            // Deleting the group removes it from the list, which is back to the six defaults.
            doc.CustomGroups.Delete(groupId);
            doc.CustomGroups.List(ref groups);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, groups);

            doc.Delete();
            ws.Delete();
        }

        [Fact]
        public void Rule_LockedItemsBadEventsGroupLimitAndUnknownEvent()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);

            // Default group 1 and default event 1 refuse deletion, with these messages.
            Assert.Contains("GroupID cannot be deleted", Assert.Throws<Exception>(() => doc.CustomGroups.Delete(1)).Message);
            Assert.Contains("EventID cannot be deleted", Assert.Throws<Exception>(() => doc.CustomEvents.Delete(1)).Message);

            // Fourteen added groups plus the six defaults make 20. The fifteenth add throws
            // IndexOutOfRangeException with the limit in its message.
            for (int i = 1; i <= 14; i++)
            {
                doc.CustomGroups.Add(out _, "Group " + i, TVConstants.TVCustomGroupType.LoanPayment, true);
            }
            var full = Assert.Throws<IndexOutOfRangeException>(() => doc.CustomGroups.Add(out _, "Group 15", TVConstants.TVCustomGroupType.LoanPayment, true));
            Assert.Equal("Up to 20 groups are supported.", full.Message);

            // Reading an event id that does not exist throws.
            Assert.Throws<Exception>(() => doc.CustomEvents.Get(999, out _, out _, out _, out _));

            // The three cases are "Loan", a name already used; an empty name; and group 99, which
            // does not exist. ThrowsAny accepts any exception type, and the message is checked for
            // the error name.
            foreach (var (name, group, error) in new[] { ("Loan", 1, "NAME_ALREADY_USED"), ("", 1, "EMPTY_VALUE"), ("Orphan", 99, "INVALID_EVENT_GROUP") })
            {
                var e = Assert.ThrowsAny<Exception>(() => doc.CustomEvents.Add(name, TVConstants.TVCustomEventBaseType.Loan, true, group, out _));
                Assert.Contains(error, e.Message);
            }

            doc.Delete();
            ws.Delete();
        }
    }
}
