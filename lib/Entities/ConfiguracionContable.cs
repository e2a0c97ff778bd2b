/*
 * Holds a company's accounting setup. Most row kinds derive from ConfiguracionContableItem, which
 * ties each row to a company and a currency. Each row pairs a subject with the account or accounts
 * it posts to. Subjects are a management unit with quality, VAT tax and balance flag, a tax, a
 * credit card, a cash movement type, a voucher document type, a payment method type, or one of the
 * general account kinds. The company also gets company-wide accounts, and each branch gets
 * auxiliary and cost-centre numbers.
 */
using System.Collections.Generic;

namespace IPoint.Entities
{
    /// <summary>The general accounts a company's accounting entries use.</summary>
    public enum TipoCuentaContableGeneral { Caja = 1, Bancos = 2, Deudores = 3, Proveedores = 4, DiferenciaCambio = 5 }

    /// <summary>
    /// Lists every general account kind, for pickers. Enum.GetValues returns them in ascending
    /// numeric order, Caja first, and builds a new array on each read.
    /// </summary>
    public static class TipoCuentaContableGeneralConverter
    {
        public static IEnumerable<TipoCuentaContableGeneral> Values => (TipoCuentaContableGeneral[])System.Enum.GetValues(typeof(TipoCuentaContableGeneral));
    }

    /// <summary>A company's accounts for discounts, rounding and surcharges.</summary>
    public partial class ConfiguracionContableEmpresa : EntityBase
    {
        /// <summary>
        /// Each account is a reference read and written through Ref, like every other link in these
        /// classes.
        /// </summary>
        public CuentaContable CuentaDescuentos { get => Ref<CuentaContable>(); set => Ref(value); }
        public CuentaContable CuentaRedondeo { get => Ref<CuentaContable>(); set => Ref(value); }
        public CuentaContable CuentaRecargos { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class Empresa
    {
        public ConfiguracionContableEmpresa ConfiguracionContable { get => Ref<ConfiguracionContableEmpresa>(); set => Ref(value); }
    }

    public partial class Sucursal
    {
        string _numeroAuxiliar, _numeroCentroCostos;
        /// <summary>The branch's auxiliary and cost-centre numbers, for accounts that move by branch.</summary>
        public string NumeroAuxiliar { get => _numeroAuxiliar; set => Set(ref _numeroAuxiliar, value); }
        public string NumeroCentroCostos { get => _numeroCentroCostos; set => Set(ref _numeroCentroCostos, value); }
    }

    /// <summary>A row of a company's accounting configuration: in a currency, posted to an account.</summary>
    public abstract partial class ConfiguracionContableItem : EntityBase
    {
        /// <summary>
        /// Every derived row carries these two links, so a row's subject and account apply to one
        /// company and one currency.
        /// </summary>
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
    }

    public partial class ConfiguracionContableUnidadGestion : ConfiguracionContableItem
    {
        /// <summary>
        /// Besides the unit, quality and VAT tax, this row holds a balance flag, and it has a
        /// discounts account next to its main account.
        /// </summary>
        bool _esSaldo;
        public UnidadGestion UnidadGestion { get => Ref<UnidadGestion>(); set => Ref(value); }
        public Calidad Calidad { get => Ref<Calidad>(); set => Ref(value); }
        public Impuesto ImpuestoIVA { get => Ref<Impuesto>(); set => Ref(value); }
        public bool EsSaldo { get => _esSaldo; set => Set(ref _esSaldo, value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
        public CuentaContable CuentaDescuentos { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class ImpuestoEmpresa : ConfiguracionContableItem
    {
        public Impuesto Impuesto { get => Ref<Impuesto>(); set => Ref(value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class ConfiguracionContableTarjetaCredito : ConfiguracionContableItem
    {
        public TarjetaCredito TarjetaCredito { get => Ref<TarjetaCredito>(); set => Ref(value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class TipoMovimientoCajaEmpresa : ConfiguracionContableItem
    {
        public TipoMovimientoCaja TipoMovimientoCaja { get => Ref<TipoMovimientoCaja>(); set => Ref(value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class TipoMovimientoCaja
    {
        /// <summary>
        /// Read-only alias of Descripcion, giving cash movement types a Nombre that cannot be set.
        /// </summary>
        public string Nombre => Descripcion;
    }

    public partial class TipoMedioPagoEmpresa
    {
        public TipoMedioPago TipoMedioPago { get => Ref<TipoMedioPago>(); set => Ref(value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class ConfiguracionContableVale : ConfiguracionContableItem
    {
        public TipoDocumento TipoDocumento { get => Ref<TipoDocumento>(); set => Ref(value); }
        public CuentaContable CuentaCobro { get => Ref<CuentaContable>(); set => Ref(value); }
        public CuentaContable CuentaEmision { get => Ref<CuentaContable>(); set => Ref(value); }
    }

    public partial class ConfContableEmpresaGen : ConfiguracionContableItem
    {
        /// <summary>
        /// Kept as the enum, so one row links one general account kind, such as Bancos, to its
        /// account for the row's company and currency.
        /// </summary>
        TipoCuentaContableGeneral _tipoCuenta;
        public TipoCuentaContableGeneral TipoCuenta { get => _tipoCuenta; set => Set(ref _tipoCuenta, value); }
        public CuentaContable CuentaContable { get => Ref<CuentaContable>(); set => Ref(value); }
    }
}
