/*
 * Checks CodeRule against the configured databases. The tests cover serial-number generation,
 * rejection of a column name that is not an identifier, the maximum across two connections, the
 * code-rule lookup and the contract and customer detail joins. Each test inserts its own rows with
 * distinct ids before calling CodeRule.
 */
using System;
using System.Data;
using Dorbedex.DAL;
using Xunit;

namespace Dorbedex.Tests
{
    public class CodeRuleTests
    {
        [Fact]
        public void NextSerialPassesOverDeletedRowsAndOtherPrefixes()
        {
            Db.Run("conn", "insert into tct_contract (id, contractno, flagdelete) values (101, 'HT0005-26', 0), (102, 'HT0012-26', 1), (103, 'QT0099-26', 0), (104, 'HT0007-26', 0)");
            // Live rows with prefix HT and suffix -26 are HT0005-26 and HT0007-26, so the highest
            // is 7 and the result is "8", unpadded. HT0012-26 is skipped because flagdelete=1, and
            // QT0099-26 is skipped because its prefix differs.
            Assert.Equal("8", CodeRule.GetSerialnumManual("tct_contract.contractno", "HT", "-26"));
            // A prefix that has no rows starts at "1".
            Assert.Equal("1", CodeRule.GetSerialnumManual("tct_contract.contractno", "XS", "-26"));
        }

        [Fact]
        public void NextSerialRefusesAColumnThatIsNotAnIdentifier()
        {
            // A column argument with a semicolon after the table.column form throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => CodeRule.GetSerialnumManual("tct_contract.contractno;drop", "HT", "-26"));
        }

        [Fact]
        public void NextSerialOverSeveralDatabasesTakesTheHighest()
        {
            Db.Run("conn", "insert into tct_contract (id, contractno, flagdelete) values (111, 'DB0003-26', 0), (112, 'DB0004-26', 0)");
            Db.Run("conn2", "insert into tct_contract (id, contractno, flagdelete) values (113, 'DB0009-26', 0), (114, 'DB0020-26', 1)");
            // "conn" holds 3 and 4, and "conn2" holds 9 plus a deleted 20. The highest live value
            // is 9, so the result is "10", which shows that both connections are searched.
            Assert.Equal("10", CodeRule.GetSerialnumManual("tct_contract.contractno", "DB", "-26", "conn2"));
        }

        [Fact]
        public void QueryCoderuleReadsTheRowsValue()
        {
            Db.Run("conn", "insert into tmes_confdetail values (121, 'HT{0000}'), (122, 'QT{000}')");
            // Returns the second column of the tmes_confdetail row whose id is given.
            Assert.Equal("QT{000}", CodeRule.QueryCoderule(122));
        }

        [Fact]
        public void ContractAndCustomerDetailJoinTheirRows()
        {
            Db.Run("conn", "insert into tct_contract (id, contractno, tcrm_customerid) values (131, 'HT0131', 131), (132, 'HT0132', 132)",
                "insert into tcrm_customer values (131, '甲公司', 131), (132, '乙公司', 132)",
                "insert into tmes_join values (131, '甲联系人'), (132, '乙联系人')");
            // The id is passed as a string, and one row comes back with the customer name and the
            // join name attached.
            DataTable contract = CodeRule.QueryContractDetail("132");
            Assert.Equal(1, contract.Rows.Count);
            Assert.Equal("HT0132", contract.Rows[0]["contractno"]);
            Assert.Equal("乙公司", contract.Rows[0]["customername"]);
            Assert.Equal("乙联系人", contract.Rows[0]["joinname"]);
            DataTable customer = CodeRule.QueryCustomerDetail("131");
            Assert.Equal(1, customer.Rows.Count);
            Assert.Equal("甲公司", customer.Rows[0]["customername"]);
            Assert.Equal("甲联系人", customer.Rows[0]["joinname"]);
        }
    }
}
