/*
 * Prints the next serial number for tct_contract.contractno, taking the prefix and suffix from the
 * first two command-line arguments.
 */
using System;
using Dorbedex.DAL;

namespace Dorbedex.Example
{
    /// <summary>
    /// 打印下一个合同流水号：Dorbedex.Example.exe 前缀 后缀
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(CodeRule.GetSerialnumManual("tct_contract.contractno", args[0], args[1]));
        }
    }
}
