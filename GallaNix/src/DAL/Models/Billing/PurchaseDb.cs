using System;
using SQLite;
using Xamarin.Data.Models;

namespace GallaNix.DAL.Models.Billing
{
    /// <summary>
    /// PurchaseState and PurchaseType are stored as plain ints, so only the codes listed in the
    /// comments carry a meaning.
    /// </summary>
    [Table("Purchases")]
    public sealed class PurchaseDb : DbEntity
    {
        /// <summary>
        /// Идентификатор продукта
        /// </summary>
#nullable enable
        public string? ProductId { get; set; }

        /// <summary>
        /// Состояние покупки
        /// 0 - Покупка выполнена
        /// 1 - Покупка отменена
        /// 2 - Ожидание оплаты
        /// </summary>
        public int PurchaseState { get; set; }

        /// <summary>
        /// Тип покупки
        /// 1 - Одноразовая покупка
        /// 2 - Автоматическое ежемесячное продление
        /// 3 - Автоматическое ежегодное продление
        /// </summary>
        public int PurchaseType { get; set; }

        /// <summary>
        /// Дата покупки
        /// </summary>
        public DateTime? TransactionDate { get; set; }
    }
}
