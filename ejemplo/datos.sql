-- Reference rows the example needs: units, one tariff position and the suffix it requires.
insert into unidades (id) values ('01');
insert into unidades (id) values ('07');
insert into ncm ([001], [002], [003], [012], POSICION_ARANCELARIA) values ('8471.30.12', '100', 'W', '07', '8471.30.12.100W');
-- Position 8471.30.12.100 asks for the article number (AI).
insert into SUFIDOS (POSICION, SUFIJO) values ('8471.30.12.100', 'AI00');
