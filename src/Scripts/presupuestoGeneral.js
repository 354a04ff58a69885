// SelraVia: páginas del presupuesto general (crear, parametrizar, alimentar): arman sus tablas de ítems desde el JSON de las acciones.
(function () {
    function post(url, datos) {
        var f = new FormData();
        Object.keys(datos || {}).forEach(function (k) { f.append(k, datos[k]); });
        return fetch(url, { method: 'POST', body: f, credentials: 'same-origin' }).then(function (r) { return r.json(); });
    }
    function texto(t) { var s = document.createElement('span'); s.textContent = t; return s.innerHTML; }
    function input(nombre, valor, extra) { return '<input name="' + nombre + '" value="' + (valor === undefined || valor === null ? '' : valor) + '"' + (extra || '') + ' />'; }
    function oculto(nombre, valor, extra) { return '<input type="hidden" name="' + nombre + '" value="' + valor + '"' + (extra || '') + ' />'; }
    function items(grupos) { var l = []; grupos.forEach(function (g) { g.Items.forEach(function (i) { i.Grupo = g.Nombre; l.push(i); }); }); return l; }

    // Crear: un valor mes por cada ítem del catálogo; avisa si ya hay presupuesto para el año y la empresa.
    var crear = document.getElementById('pg-crear');
    if (crear) {
        post(crear.dataset.items, { start: 0, length: 1000 }).then(function (r) {
            document.getElementById('pg-items').innerHTML = r.data.map(function (i, k) {
                return '<tr><td>' + texto(i.Grupo) + '</td><td>' + texto(i.Nombre) + '</td><td>' + oculto('Items[' + k + '].Id', i.Id) + input('Items[' + k + '].ValorMes', 0) + '</td></tr>';
            }).join('');
        });
        crear.addEventListener('change', function () {
            if (!crear.elements.Anio.value) return;
            post(crear.dataset.existe, { anio: crear.elements.Anio.value, EmpresaId: crear.elements.EmpresaId.value }).then(function (r) {
                document.getElementById('pg-existe').textContent = r.message || '';
            });
        });
    }

    // Parametrizar: por ítem, su valor mes y su porcentaje en cada empresa y unidad de negocio.
    var param = document.getElementById('pg-parametrizar');
    function cargarParametrizar() {
        Promise.all([post(param.dataset.items), post(param.dataset.empresas)]).then(function (r) {
            var lista = items(r[0].data), columnas = [];
            r[1].data.forEach(function (e) {
                columnas.push({ empresa: e.Id, unidad: 0, nombre: e.Nombre });
                e.UnidadesNegocio.forEach(function (u) { columnas.push({ empresa: e.Id, unidad: u.Id, nombre: e.Nombre + ' / ' + u.Nombre }); });
            });
            document.getElementById('pg-cabecera').innerHTML = '<tr><th>Grupo</th><th>Ítem</th><th>Valor mes</th><th>% repartido</th>' +
                columnas.map(function (c) { return '<th>' + texto(c.nombre) + ' %</th>'; }).join('') + '<th></th></tr>';
            var ne = 0, nu = 0;
            document.getElementById('pg-filas').innerHTML = lista.map(function (i, k) {
                var celdas = columnas.map(function (c) {
                    var p = (i.Porcentajes || []).filter(function (x) { return x.EmpresaId === c.empresa && x.UnidadNegocioId === c.unidad; })[0];
                    var lista = c.unidad ? 'UnidadesNegocio[' + (nu++) + ']' : 'Empresas[' + (ne++) + ']';
                    return '<td>' + oculto(lista + '.Id', c.unidad || c.empresa) + oculto(lista + '.ItemId', i.Id) + input(lista + '.Porcentaje', p ? p.Porcentaje : 0, ' size="4"') + '</td>';
                });
                return '<tr><td>' + texto(i.Grupo) + '</td><td>' + texto(i.Nombre) + '</td><td>' +
                    oculto('ItemsParametizar[' + k + '].ItemId', i.Id, ' form="pg-valores"') + input('ItemsParametizar[' + k + '].ValorMes', i.ValorMes, ' form="pg-valores" size="10"') +
                    '</td><td>' + i.PorcentajeAcumulado + '%</td>' + celdas.join('') +
                    '<td><button type="button" class="pg-eliminar" data-item="' + i.Id + '">Eliminar</button></td></tr>';
            }).join('');
        });
    }
    if (param) {
        cargarParametrizar();
        document.addEventListener('submit', function () { setTimeout(cargarParametrizar, 800); });
        document.addEventListener('click', function (e) {
            if (!e.target.matches('.pg-eliminar') || !confirm('¿Quitar el ítem del presupuesto?')) return;
            post(param.dataset.eliminar, { id: param.elements.PresupuestoGeneralId.value, itemId: e.target.dataset.item }).then(function (r) { alert(r.message); cargarParametrizar(); });
        });
        // El formulario de adicionar ítem (en la ventana) ofrece los ítems del catálogo.
        new MutationObserver(function () {
            document.querySelectorAll('select[data-opciones]:not([data-llena])').forEach(function (s) {
                s.dataset.llena = 1;
                post(s.dataset.opciones, { start: 0, length: 1000 }).then(function (r) {
                    s.innerHTML = r.data.map(function (i) { return '<option value="' + i.Id + '">' + texto(i.Grupo + ' - ' + i.Nombre) + '</option>'; }).join('');
                });
            });
        }).observe(document.body, { childList: true, subtree: true });
    }

    // Alimentar (valores o metas): por ítem, un valor en cada mes.
    var alim = document.getElementById('pg-alimentar');
    if (alim) {
        post(alim.dataset.items).then(function (r) {
            var meses = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12], n = 0;
            document.getElementById('pg-cabecera').innerHTML = '<tr><th>Grupo</th><th>Ítem</th><th>Valor mes</th>' + meses.map(function (m) { return '<th>' + m + '</th>'; }).join('') + '</tr>';
            document.getElementById('pg-filas').innerHTML = items(r.data).map(function (i) {
                return '<tr><td>' + texto(i.Grupo) + '</td><td>' + texto(i.Nombre) + '</td><td>' + i.ValorMes + '</td>' + meses.map(function (m) {
                    var v = (i.Meses || []).filter(function (x) { return x.Mes === m; })[0], p = 'ItemsAlimentacion[' + (n++) + ']';
                    return '<td>' + oculto(p + '.ItemId', i.Id) + oculto(p + '.Mes', m) + input(p + '.Valor', v ? v.Valor : 0, ' size="8"') + '</td>';
                }).join('') + '</tr>';
            }).join('');
        });
    }
})();
