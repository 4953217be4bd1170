/*
 * Runs a shop through LoggedShop, which writes none of IShop's methods itself. Its InterfaceFiller
 * field has each method forwarded to the inner shop. Each call is wrapped first by audit's public
 * Record and then by the best-ranked of LoggedShop's own wrappers, and the printed lines show that
 * order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using InterfaceFillerCodeGen;

var shop = new LoggedShop(new Shop());
Console.WriteLine($"Price(\"tea\", 3) = {shop.Price("tea", 3)}");
await shop.RestockAsync("tea");
Console.WriteLine($"CountAsync(\"tea\") = {await shop.CountAsync("tea")}");

public interface IShop
{
    decimal Price(string item, int quantity);
    Task RestockAsync(string item);
    Task<int> CountAsync(string item);
}

public class Shop : IShop
{
    public decimal Price(string item, int quantity) => 2.5m * quantity;

    public async Task RestockAsync(string item)
    {
        await Task.Delay(1);
        Console.WriteLine($"  Shop restocks {item}");
    }

    public async Task<int> CountAsync(string item)
    {
        await Task.Delay(1);
        return 42;
    }
}

public class Audit
{
    [Wrapper]
    public T Record<T>(Func<T> next, [CallerParamByName("item")] string item = "?", [CallerMemberName] string member = "")
    {
        Console.WriteLine($"  audit: {member}({item})");
        return next();
    }
}

public partial class LoggedShop : IShop
{
    /// <summary>
    /// The wrappers of audit sit outside the class's own layer, and only audit's public wrappers
    /// are offered.
    /// </summary>
    [InterfaceFiller(nameof(audit))]
    private readonly IShop shop;
    private readonly Audit audit = new();

    public LoggedShop(IShop shop) => this.shop = shop;

    /// <summary>
    /// A private wrapper is allowed here because the class's own wrappers need not be public. Its
    /// Task&lt;T&gt; return fits CountAsync more closely than Trace's bare T.
    /// </summary>
    [Wrapper]
    private async Task<T> TimeAsync<T>(Func<Task<T>> next, [CallerMemberName] string member = "")
    {
        Console.WriteLine($"  own async wrapper: {member} starts");
        var result = await next();
        Console.WriteLine($"  own async wrapper: {member} returns {result}");
        return result;
    }

    /// <summary>
    /// Matches Price because quantity is one of its parameters with the same type and name, and a
    /// matched next parameter outranks the generic wrappers. Price("tea", 3) gives 2.5 × 3 = 7.5,
    /// and after the discount 6.75.
    /// </summary>
    [Wrapper]
    private decimal Discount(int quantity, Func<int, decimal> next)
    {
        Console.WriteLine($"  own wrapper: quantity {quantity}, 10% off");
        return next(quantity) * 0.9m;
    }

    [Wrapper]
    private T Trace<T>(Func<T> next, [CallerMemberName] string member = "")
    {
        Console.WriteLine($"  own wrapper: {member}");
        return next();
    }
}
