// SelraVia: envía los formularios por AJAX (ResponseP), llena las tablas (DataTables server-side),
// los selects dependientes y los árboles de permisos.
(function () {
    // Reportes: las filas (JSON) en la tabla, con las columnas dadas (sin ellas, las de la primera fila).
    window.pintarTabla = function (tabla, filas, columnas) {
        columnas = columnas || Object.keys(filas[0] || {});
        tabla.tHead.innerHTML = '<tr>' + columnas.map(function (c) { return '<th>' + c + '</th>'; }).join('') + '</tr>';
        tabla.tBodies[0].innerHTML = filas.map(function (f) {
            return '<tr>' + columnas.map(function (c) { return '<td>' + (f[c] == null ? '' : f[c]) + '</td>'; }).join('') + '</tr>';
        }).join('');
    };

    function post(url, datos) {
        return fetch(url, { method: 'POST', body: datos, credentials: 'same-origin' })
            .then(function (r) {
                if (!r.ok) throw new Error(r.status + ' ' + r.statusText);
                // Un formulario que responde con su vista parcial (mensajes en ModelState) devuelve HTML.
                return (r.headers.get('Content-Type') || '').indexOf('json') >= 0 ? r.json() : r.text();
            });
    }

    function cargarTabla(tabla) {
        var datos = new FormData();
        datos.append('draw', 1);
        datos.append('start', tabla.inicio || 0);
        datos.append('length', 10);
        datos.append('search.value', tabla.buscar || '');
        // Filtros de la lista: los campos con nombre dentro de data-filtros (selector).
        // data-como: el nombre con que el filtro va a la lista, si no es el del campo.
        if (tabla.dataset.filtros) document.querySelectorAll(tabla.dataset.filtros + ' [name]').forEach(function (c) { datos.append(c.dataset.como || c.name, c.value); });
        post(tabla.dataset.url, datos).then(function (r) {
            var filas = Array.isArray(r) ? r : r.data || [], info = document.querySelector('.dt-info');
            if (filas.length && !tabla.tHead.rows.length) {
                tabla.tHead.innerHTML = '<tr>' + (tabla.dataset.seleccion ? '<th></th>' : '') + Object.keys(filas[0]).map(function (k) { return '<th>' + k + '</th>'; }).join('') + '<th></th></tr>';
            }
            tabla.tBodies[0].innerHTML = filas.map(function (f) {
                var celdas = Object.keys(f).map(function (k) { var td = document.createElement('td'); td.textContent = f[k] === null ? '' : f[k]; return td.outerHTML; });
                if (tabla.dataset.clave) f.Id = f[tabla.dataset.clave]; // data-clave: la columna que hace de Id de la fila
                var editar = tabla.dataset.editar ? '<td><a class="abrir" href="' + tabla.dataset.editar + '/' + f.Id + '">Editar</a>' : '<td>';
                editar += (tabla.dataset.menu ? ' <a href="' + tabla.dataset.menu + '/' + f.Id + '">Menú</a>' : '') + '</td>';
                // Otras acciones por fila (data-acciones: acciones de data-base, con el Id en la ruta o tras un 'param=', o con {Campo} de la fila); sin valor en data-clave (p. ej. una factura sin pago) la fila no tiene qué abrir.
                if (tabla.dataset.acciones && (f.Id || !tabla.dataset.clave)) editar += '<td>' + tabla.dataset.acciones.split(' ').map(function (a) {
                    var ruta = /\{\w+\}/.test(a) ? a.replace(/\{(\w+)\}/g, function (m, k) { return encodeURIComponent(f[k]); }) : a + (a.indexOf('=') < 0 ? '/' : '') + f.Id;
                    return '<a class="abrir" href="' + tabla.dataset.base + ruta + '">' + a.split('?')[0].replace(/\/\{\w+\}/g, '') + '</a>';
                }).join(' ') + '</td>';
                var estado = tabla.dataset.estado ? '<td><button type="button" class="cambiar-estado" data-id="' + f.Id + '" data-estado="' + !(f.Estado === true || f.Estado === 1 || f.Estado === 'Activo') + '">Cambiar estado</button></td>' : '';
                var defecto = tabla.dataset.defecto ? '<td><button type="button" class="por-defecto" data-id="' + f.Id + '">Por defecto</button></td>' : '';
                // data-ver: una o más direcciones (separadas por espacio) con sus textos en data-ver-texto (separados por |).
                var ver = (tabla.dataset.ver || '').split(' ').filter(Boolean).map(function (u, i) {
                    return '<td><a href="' + u + '/' + f.Id + '">' + ((tabla.dataset.verTexto || '').split('|')[i] || 'Ver') + '</a></td>';
                }).join('');
                var eliminar = tabla.dataset.eliminar ? '<td><button type="button" class="eliminar" data-id="' + f.Id + '">Eliminar</button></td>' : '';
                // data-enlace="url/{Campo}/...": un enlace por fila; data-seleccion="Nombre": una casilla por fila con su Id.
                var enlace = tabla.dataset.enlace ? '<td><a href="' + tabla.dataset.enlace.replace(/\{(\w+)\}/g, function (m, k) { return encodeURIComponent(f[k]); }) + '">' + (tabla.dataset.enlaceTexto || 'Abrir') + '</a></td>' : '';
                var seleccion = tabla.dataset.seleccion ? '<td><input type="checkbox" name="' + tabla.dataset.seleccion + '" value="' + f.Id + '"></td>' : '';
                return '<tr>' + seleccion + celdas.join('') + editar + estado + defecto + eliminar + ver + enlace + '</tr>';
            }).join('');
            if (info) info.textContent = r.error ? r.error : (tabla.inicio || 0) + 1 + '-' + ((tabla.inicio || 0) + filas.length) + ' de ' + r.recordsTotal;
            tabla.total = r.recordsTotal;
        });
    }

    function cargarArbol(div) {
        fetch(div.dataset.arbol, { credentials: 'same-origin' }).then(function (r) { return r.json(); }).then(function (nodos) {
            function lista(ns) {
                return '<ul>' + ns.map(function (n) {
                    return '<li><label><input type="checkbox" name="' + div.dataset.nombre + '" value="' + n.id + '"' + (n.checked ? ' checked' : '') + '> ' + n.text + '</label>' +
                        (n.children && n.children.length ? lista(n.children) : '') + '</li>';
                }).join('') + '</ul>';
            }
            div.innerHTML = lista(nodos);
        });
    }

    // Opciones de un select: SelectListItem (Value, Text) o filas de una lista DataTables (Id y las demás columnas).
    function opciones(select, r) {
        var filas = Array.isArray(r) ? r : (r.data || []);
        select.innerHTML = (select.multiple ? '' : '<option value="' + (select.dataset.vacio || '') + '">Seleccione...</option>') + filas.map(function (f) {
            if ('Value' in f) return '<option value="' + f.Value + '">' + f.Text + '</option>';
            return '<option value="' + (select.dataset.clave ? f[select.dataset.clave] : f.Id) + '">' + Object.keys(f).filter(function (k) { return k !== 'Id'; }).map(function (k) { return f[k]; }).join(' - ') + '</option>';
        }).join('');
    }

    function todas() {
        var datos = new FormData();
        datos.append('start', 0);
        datos.append('length', 1000);
        return datos;
    }

    function iniciar(raiz) {
        // Los scripts de una vista parcial cargada con innerHTML no corren solos: se vuelven a crear.
        if (raiz !== document) raiz.querySelectorAll('script').forEach(function (s) { var n = document.createElement('script'); n.textContent = s.textContent; s.replaceWith(n); });
        raiz.querySelectorAll('table.dt').forEach(cargarTabla);
        raiz.querySelectorAll('[data-arbol]').forEach(cargarArbol);
        raiz.querySelectorAll('select[data-dt]').forEach(function (s) { post(s.dataset.dt, todas()).then(function (r) { opciones(s, r); }); });
    }

    document.addEventListener('DOMContentLoaded', function () { iniciar(document); });

    document.addEventListener('click', function (e) {
        var a = e.target.closest('a.abrir'), tabla = e.target.closest('table.dt') || document.querySelector('table.dt');
        if (a) {
            e.preventDefault();
            fetch(a.href, { credentials: 'same-origin' }).then(function (r) { return r.text(); }).then(function (html) {
                var modal = document.getElementById('modal');
                modal.innerHTML = html;
                iniciar(modal);
            });
        } else if (e.target.matches('.agregar-item')) {
            // Agrega al formulario los campos de un ítem más de la lista (hijos, distribución salarial).
            var items = e.target.parentNode.querySelector('.items');
            fetch(e.target.dataset.url + '?indice=' + items.children.length, { credentials: 'same-origin' }).then(function (r) { return r.text(); })
                .then(function (html) { items.insertAdjacentHTML('beforeend', html); });
        } else if (tabla && e.target.matches('.cambiar-estado')) {
            var datos = new FormData();
            datos.append('__RequestVerificationToken', document.querySelector('[name=__RequestVerificationToken]').value);
            datos.append('Id', e.target.dataset.id);
            datos.append('Estado', e.target.dataset.estado);
            post(tabla.dataset.estado, datos).then(function (r) { alert(r.message); cargarTabla(tabla); });
        } else if (tabla && e.target.matches('.por-defecto')) {
            var defecto = new FormData();
            defecto.append('__RequestVerificationToken', document.querySelector('[name=__RequestVerificationToken]').value);
            defecto.append('Id', e.target.dataset.id);
            defecto.append('Defecto', 'true');
            post(tabla.dataset.defecto, defecto).then(function (r) { alert(r.message); cargarTabla(tabla); });
        } else if (e.target.matches('table.dt .eliminar') && confirm('¿Eliminar el registro?')) {
            var suya = e.target.closest('table.dt');
            var token = document.querySelector('[name=__RequestVerificationToken]'), datosEliminar = new FormData();
            if (token) datosEliminar.append('__RequestVerificationToken', token.value);
            post(suya.dataset.eliminar + '/' + e.target.dataset.id, datosEliminar)
                .then(function (r) { if (r && r.message) alert(r.message); cargarTabla(suya); })
                .catch(function (err) { alert(err.message); });
        } else if (tabla && e.target.matches('.dt-anterior, .dt-siguiente')) {
            var inicio = (tabla.inicio || 0) + (e.target.matches('.dt-siguiente') ? 10 : -10);
            if (inicio >= 0 && inicio < (tabla.total || 0)) { tabla.inicio = inicio; cargarTabla(tabla); }
        }
    });

    document.addEventListener('input', function (e) {
        if (e.target.matches('.dt-buscar')) {
            document.querySelectorAll('table.dt').forEach(function (t) { t.buscar = e.target.value; t.inicio = 0; cargarTabla(t); });
        }
    });

    document.addEventListener('change', function (e) {
        var form = e.target.form;
        if (e.target.closest('.dt-filtros')) document.querySelectorAll('table.dt').forEach(function (t) { t.inicio = 0; cargarTabla(t); });
        if (!form || e.target.tagName !== 'SELECT') return;
        // data-padre: uno o varios campos (separados por espacio); data-parametros: sus nombres en el POST (si no, el valor va en la ruta).
        form.querySelectorAll('select[data-padre~="' + e.target.name + '"]').forEach(function (hijo) {
            if (!hijo.dataset.url) return;
            var datos = todas(), padres = hijo.dataset.padre.split(' ');
            (hijo.dataset.parametros || '').split(' ').forEach(function (p, i) { if (p) datos.append(p, form.elements[padres[i]].value); });
            post(hijo.dataset.url + (hijo.dataset.parametros ? '' : '/' + e.target.value), datos).then(function (r) { opciones(hijo, r); });
        });
    });

    // input type=file data-subir="url": sube el archivo (UploadFile) y agrega al formulario sus datos como data-lista[i].Name/Path/OriginalName.
    document.addEventListener('change', function (e) {
        var input = e.target;
        if (!input.matches('input[type=file][data-subir]') || !input.files.length) return;
        var datos = new FormData();
        datos.append('file', input.files[0]);
        post(input.dataset.subir, datos).then(function (r) {
            if (!r.state) { alert(r.message); return; }
            var lista = input.dataset.lista, i = input.form.querySelectorAll('[name^="' + lista + '["][name$=".Name"]').length;
            ['Name', 'Path', 'OriginalName'].forEach(function (k) { input.insertAdjacentHTML('afterend', '<input type="hidden" name="' + lista + '[' + i + '].' + k + '" value="' + r.data[k] + '">'); });
            input.insertAdjacentHTML('afterend', ' <span>' + r.data.OriginalName + '</span>');
        });
    });

    // [data-agregar]: su botón .agregar trae los campos de un elemento nuevo (data-agregar) y cambia __i__ por su posición (data-siguiente).
    document.addEventListener('click', function (e) {
        var caja = e.target.matches('.agregar') && e.target.closest('[data-agregar]');
        if (!caja) return;
        fetch(caja.dataset.agregar, { credentials: 'same-origin' }).then(function (r) { return r.text(); }).then(function (html) {
            var div = document.createElement('div');
            div.innerHTML = html.replace(/__i__/g, caja.dataset.siguiente);
            caja.dataset.siguiente = +caja.dataset.siguiente + 1;
            caja.insertBefore(div, e.target);
            iniciar(div);
        });
    });

    // input.subir: sube el archivo (campo "file") a data-url y guarda lo que responde (FileP) en campos ocultos data-prefijo + propiedad.
    document.addEventListener('change', function (e) {
        var entrada = e.target;
        if (!entrada.matches('input.subir') || !entrada.files.length) return;
        var datos = new FormData();
        datos.append('file', entrada.files[0]);
        post(entrada.dataset.url, datos).then(function (r) {
            if (!r.state) { alert(r.message); return; }
            Object.keys(r.data).forEach(function (k) {
                var nombre = entrada.dataset.prefijo + k, campo = entrada.form.querySelector('[name="' + nombre + '"]');
                if (!campo) { campo = document.createElement('input'); campo.type = 'hidden'; campo.name = nombre; entrada.form.appendChild(campo); }
                campo.value = r.data[k] === null ? '' : r.data[k];
            });
        });
    });

    document.addEventListener('submit', function (e) {
        var form = e.target;
        if (!form.classList.contains('formulario')) return;
        e.preventDefault();
        var mensaje = form.querySelector('.mensaje'), datos = new FormData(form);
        // Las filas de una lista (.fila) que quedan vacías no se envían, y las llenas se numeran desde 0 (MVC deja de leer una lista en el primer índice que falta).
        var indices = {};
        form.querySelectorAll('.fila').forEach(function (f) {
            var campos = Array.prototype.slice.call(f.querySelectorAll('input, select')), lista = campos[0].name.split('[')[0];
            var vacia = campos.every(function (c) { return c.type === 'checkbox' ? !c.checked : !c.value; });
            if (!vacia) indices[lista] = lista in indices ? indices[lista] + 1 : 0;
            campos.forEach(function (c) {
                datos.delete(c.name);
                if (!vacia && (c.type !== 'checkbox' || c.checked)) datos.append(c.name.replace(/\[\d+\]/, '[' + indices[lista] + ']'), c.value);
            });
        });
        post(form.action, datos).then(function (r) {
            if (typeof r === 'string') {
                var caja = form.parentNode;
                caja.innerHTML = r;
                iniciar(caja);
                document.querySelectorAll('table.dt').forEach(cargarTabla);
                return;
            }
            mensaje.textContent = r.message;
            if (r.state) document.querySelectorAll('table.dt').forEach(cargarTabla);
        }).catch(function (err) { mensaje.textContent = err.message; });
    });

    // Formularios cuya respuesta puede ser HTML (la vista con sus mensajes) o un ResponseP: el HTML reemplaza al formulario.
    document.addEventListener('submit', function (e) {
        var form = e.target;
        if (!form.classList.contains('formulario-html')) return;
        e.preventDefault();
        fetch(form.action, { method: 'POST', body: new FormData(form), credentials: 'same-origin', headers: { 'X-Requested-With': 'XMLHttpRequest' } })
            .then(function (r) {
                return r.text().then(function (texto) {
                    if ((r.headers.get('Content-Type') || '').indexOf('json') >= 0) {
                        form.querySelector('.mensaje').textContent = JSON.parse(texto).message;
                    } else {
                        var caja = form.parentNode;
                        caja.innerHTML = texto;
                        iniciar(caja);
                    }
                    document.querySelectorAll('table.dt').forEach(cargarTabla);
                });
            });
    });
    // Reportes: button[data-reporte="url"] envía los campos de su formulario (y cada valor también con los nombres de su data-alias)
    // y muestra la respuesta (torta o tabla) en el .resultado del formulario.
    document.addEventListener('click', function (e) {
        var boton = e.target.closest('button[data-reporte]');
        if (!boton) return;
        var form = boton.form, datos = todas();
        form.querySelectorAll('[name]').forEach(function (c) {
            var valores = c.multiple ? Array.from(c.selectedOptions).map(function (o) { return o.value; }) : [c.value];
            valores.filter(function (v) { return v !== ''; }).forEach(function (v) {
                [c.name].concat((c.dataset.alias || '').split(' ').filter(Boolean)).forEach(function (n) { datos.append(n, v); });
            });
        });
        post(boton.dataset.reporte, datos).then(function (r) {
            form.querySelector('.resultado').textContent = boton.textContent + ':\n' + JSON.stringify(r.data || r.dataPoints || r, null, 1);
        });
    });
})();
