using System;
using InProductRegistration;

namespace ActivateProduct
{
    /// <summary>
    /// Does the host's part: QuickBooks calls ActivateProduct and reads what it returns.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            int activated = RegisterProduct.ActivateProduct();
            Console.WriteLine("ActivateProduct returned " + activated);
        }
    }
}
